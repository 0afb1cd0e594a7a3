// Stand-in for IFilterTextReader's FilterReader, which wraps Windows' IFilter and isn't served:
// a TextReader over a file's text. .xls goes through NPOI's HSSF extractor; .ppt is read from the
// text atoms of its "PowerPoint Document" stream; any other type throws.
using System;
using System.IO;
using System.Text;
using NPOI.HSSF.Extractor;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;

namespace IFilterTextReader
{
    public class FilterReader : StringReader
    {
        const int textCharsAtom = 0x0FA0;
        const int textBytesAtom = 0x0FA8;

        public FilterReader(string fileName) : base(ReadText(fileName))
        {
        }

        static string ReadText(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension != ".xls" && extension != ".ppt")
                throw new NotSupportedException("No filter reads " + extension + " files");
            using (FileStream stream = File.OpenRead(fileName))
            {
                if (extension == ".xls")
                    return new ExcelExtractor(new HSSFWorkbook(stream)).Text;
                return ReadSlideText(new POIFSFileSystem(stream));
            }
        }

        /// <summary>
        /// Walks the stream's records: a container's records follow its header, an atom's data
        /// follows its own.
        /// </summary>
        static string ReadSlideText(POIFSFileSystem fileSystem)
        {
            byte[] data;
            using (DocumentInputStream input = fileSystem.CreateDocumentInputStream("PowerPoint Document"))
            {
                data = new byte[input.Length];
                input.Read(data, 0, data.Length);
            }
            StringBuilder text = new StringBuilder();
            int position = 0;
            while (position + 8 <= data.Length)
            {
                bool container = (data[position] & 0x0F) == 0x0F;
                int type = BitConverter.ToUInt16(data, position + 2);
                int length = BitConverter.ToInt32(data, position + 4);
                position += 8;
                if (container)
                    continue;
                if (type == textCharsAtom)
                    text.AppendLine(Encoding.Unicode.GetString(data, position, length).Replace('\r', '\n'));
                else if (type == textBytesAtom)
                    text.AppendLine(Encoding.GetEncoding(28591).GetString(data, position, length).Replace('\r', '\n'));
                position += length;
            }
            return text.ToString();
        }
    }
}
