// Stand-in for Syncfusion.Presentation, a paid package: only the members that the program calls,
// handing on to DocumentFormat.OpenXml. Slides come in the presentation's order, and each text
// shape's paragraphs as lines.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Syncfusion.Presentation
{
    public interface IPresentation
    {
        ISlides Slides { get; }
    }

    public interface ISlides : IEnumerable<ISlide>
    {
    }

    public interface ISlide
    {
        IShapes Shapes { get; }
    }

    public interface IShapes : IEnumerable<ISlideItem>
    {
    }

    public interface ISlideItem
    {
    }

    public interface IShape : ISlideItem
    {
        ITextBody TextBody { get; }
    }

    public interface ITextBody
    {
        string Text { get; }
    }

    public static class Presentation
    {
        public static IPresentation Open(string fileName)
        {
            SlideList slides = new SlideList();
            using (PresentationDocument document = PresentationDocument.Open(fileName, false))
            {
                PresentationPart part = document.PresentationPart;
                foreach (P.SlideId slideId in part.Presentation.SlideIdList.Elements<P.SlideId>())
                {
                    ShapeList shapes = new ShapeList();
                    foreach (P.Shape shape in ((SlidePart)part.GetPartById(slideId.RelationshipId)).Slide.Descendants<P.Shape>())
                    {
                        IEnumerable<A.Paragraph> paragraphs = shape.TextBody?.Elements<A.Paragraph>() ?? Enumerable.Empty<A.Paragraph>();
                        shapes.Add(new TextShape { Text = string.Join("\n", paragraphs.Select(p => p.InnerText)) });
                    }
                    slides.Add(shapes);
                }
            }
            return slides;
        }

        class SlideList : List<ISlide>, ISlides, IPresentation
        {
            public ISlides Slides => this;
        }

        class ShapeList : List<ISlideItem>, IShapes, ISlide
        {
            public IShapes Shapes => this;
        }

        class TextShape : IShape, ITextBody
        {
            public ITextBody TextBody => this;

            public string Text { get; set; }
        }
    }
}
