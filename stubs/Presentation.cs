// Stand-in for Syncfusion.Presentation, a paid package: only the members that the program calls,
// handing on to DocumentFormat.OpenXml. Slides come in the presentation's order with their top-level
// items: a text shape gives its paragraphs as lines; a picture, table, group or connector is an
// item that is not a shape.
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Syncfusion.Presentation
{
    public interface IPresentation : IDisposable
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
                    foreach (OpenXmlElement item in ((SlidePart)part.GetPartById(slideId.RelationshipId)).Slide.CommonSlideData.ShapeTree.ChildElements)
                    {
                        P.Shape shape = item as P.Shape;
                        if (shape != null)
                        {
                            IEnumerable<A.Paragraph> paragraphs = shape.TextBody?.Elements<A.Paragraph>() ?? Enumerable.Empty<A.Paragraph>();
                            shapes.Add(new TextShape { Text = string.Join("\n", paragraphs.Select(p => p.InnerText)) });
                        }
                        else if (item is P.Picture || item is P.GraphicFrame || item is P.GroupShape || item is P.ConnectionShape)
                        {
                            shapes.Add(new SlideItem());
                        }
                    }
                    slides.Add(shapes);
                }
            }
            return slides;
        }

        class SlideList : List<ISlide>, ISlides, IPresentation
        {
            public ISlides Slides => this;

            // The document was closed once read, so nothing is left to release.
            public void Dispose()
            {
            }
        }

        class ShapeList : List<ISlideItem>, IShapes, ISlide
        {
            public IShapes Shapes => this;
        }

        class SlideItem : ISlideItem
        {
        }

        class TextShape : IShape, ITextBody
        {
            public ITextBody TextBody => this;

            public string Text { get; set; }
        }
    }
}
