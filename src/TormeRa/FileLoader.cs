/*
 * Collects the text of documents found under a folder and hands it to the view controller.
 * GetAllText runs the whole job. GetFilesCount builds a space-separated extension list from
 * preferences, and EnumerateAllFiles walks the folder tree to fill allFilesList. GetFilesText then
 * reads each listed file with a reader picked by its extension and stores the text in dicFiles,
 * keyed by path. Progress steps and the final result are posted to the main thread. Read failures
 * are logged with a timestamp instead of stopping the run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using System.Xml;
using UglyToad.PdfPig;
using Xamarin.Essentials;
using System.Linq;
using Foundation;
using System.Text;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using System.Diagnostics;
using System.Data;
using Syncfusion.Presentation;
using CoreFoundation;

namespace TormeRa
{
    /// <summary>
    /// Holds the state of one load run in its fields. GetAllText resets that state before each run,
    /// so one instance can be reused for a new folder.
    /// </summary>
    public class FileLoader
    {
        /// <summary>
        /// Every log write opens this path in append mode. ClearLogFile truncates it at the start
        /// of each run.
        /// </summary>
        public string logFile = "/Users/Shared/log.txt";
        /// <summary>
        /// Set at the end of GetFilesText to the number of files counted as read. Only this string
        /// is passed to LoadFilesCompleted.
        /// </summary>
        public string strFilesCount;
        /// <summary>
        /// Filled by StopTimer as minutes:seconds.hundredths.
        /// </summary>
        public string elapsedTime;
        private NorroVik.ViewController viewController;
        private Stopwatch stopWatch = new Stopwatch();
        /// <summary>
        /// Maps file path to extracted text. Assigning through the indexer means a repeated path
        /// overwrites the earlier entry instead of throwing.
        /// </summary>
        public Dictionary<string, string> dicFiles = new Dictionary<string, string>();
        public IEnumerable<string> allFilesList;
        /// <summary>
        /// Limit used in two places. EnumerateAllFiles stops listing at 1.1 times this value, which
        /// is 55 for 50. GetFilesText stops reading once more than this many files are read.
        /// </summary>
        public int maxFiles = 50;
        /// <summary>
        /// Set to 1 when either limit is hit. GetAllText resets it to 0 before each run.
        /// </summary>
        public int maxFilesReached;
        /// <summary>
        /// Result of GetFilesCount. It is -1 when enumeration failed.
        /// </summary>
        public int filesCount;
        /// <summary>
        /// Used when there are 100 or more files: the bar advances once every this many files read.
        /// </summary>
        private int filesReadStep;
        /// <summary>
        /// Used when there are fewer than 100 files: the number of bar steps taken for each file
        /// read.
        /// </summary>
        private int filesReadAdvance;

        /// <summary>
        /// Leading and trailing spaces let a lookup of " .ext " match whole entries only. For
        /// example, " .c " does not match ".cpp".
        /// </summary>
        private string textFileExtensions = " .txt .c .cpp .h .java .jsp .xml .php .properties .pl .plx .log .tex .sql .css .py .cs .sh .vb .rb .ts .js .swift .go .kt .groovy .for .t ";

        /// <summary>
        /// Starts with an empty file list, so GetFilesText does nothing if it is called before any
        /// enumeration.
        /// </summary>
        public FileLoader(NorroVik.ViewController vc)//Constructor
        {
            this.viewController = vc;
            this.allFilesList = Enumerable.Empty<string>();
        }
                       
        
        /// <summary>
        /// Builds the set of wanted extensions and enumerates the folder once. The enumerated list
        /// is stored in allFilesList for GetFilesText, so the count and the later reads use the
        /// same files.
        /// </summary>
        public int GetFilesCount(string folderPath)
        {
            // Each file-type preference defaults to 1, so a type is included unless it was
            // switched off. With all types on, the string ends with " .t .rtf .pdf .docx .xls
            // .xlsx .ppt .pptx .odt ", where every extension has a space on both sides.
            string strAllExt = " ";
            int allFilesCount = 0;

            if(Preferences.Get("PCheckTxt", 1) == 1)
            {
                strAllExt = strAllExt + this.textFileExtensions;
            }
            if (Preferences.Get("PCheckRft", 1) == 1)
            {
                strAllExt = strAllExt + ".rtf ";
            }
            if (Preferences.Get("PCheckPdf", 1) == 1)
            {
                strAllExt = strAllExt + ".pdf ";
            }
            if (Preferences.Get("PCheckDocx", 1) == 1)
            {
                strAllExt = strAllExt + ".docx ";
            }
            if (Preferences.Get("PCheckXls", 1) == 1)
            {
                strAllExt = strAllExt + ".xls ";
            }
            if (Preferences.Get("PCheckXlsx", 1) == 1)
            {
                strAllExt = strAllExt + ".xlsx ";
            }
            if (Preferences.Get("PCheckPpt", 1) == 1)
            {
                strAllExt = strAllExt + ".ppt ";
            }
            if (Preferences.Get("PCheckPptx", 1) == 1)
            {
                strAllExt = strAllExt + ".pptx ";
            }
            if (Preferences.Get("PCheckOdt", 1) == 1)
            {
                strAllExt = strAllExt + ".odt ";
            }

            try
            {
                // The result is a List, so Count() does not walk the folders a second time.
                allFilesList = this.EnumerateAllFiles(folderPath, strAllExt);
                allFilesCount = allFilesList.Count();
            }
            catch (Exception e)
            {
                // Returns -1 so that GetAllText stops the run; the warning has already been shown
                // to the user at this point.
                this.LogReadingError(folderPath, e.Message);
                viewController.RaiseWarning("Error reading files: " + e.Message);
                return -1;
            }

            return allFilesCount;

        }

        /// <summary>
        /// Lists files whose extension appears in allExtensions. The files of path itself come
        /// first, then the folders below it in breadth-first order. It returns early once the cap
        /// is hit. A folder that cannot be read is logged and skipped, so one unreadable folder
        /// does not end the walk.
        /// </summary>
        public List<string> EnumerateAllFiles(string path, string allExtensions)
        {
            int allFiles = 0;//For maxFiles check
            string extension;
            // Subfolders are appended to dirsList while the loop below walks it by index, so it
            // works as a breadth-first queue.
            List<string> dirsList = new List<string> { path };
            // size tracks how many folders are in dirsList. It grows as subfolders are added, so
            // folders found during the loop are visited too.
            int size = 1;
            List<string> dirFilesList = new List<string>();
            // Gives the enumeration some room above maxFiles, so skipped oversized files do not
            // leave GetFilesText short of files. For example, 50 * 1.1 = 55.0, so listing stops at
            // the 55th match.
            double maxFilesCount = maxFiles * 1.1;
            //First, list all files in 'path'
            try
            {
                foreach (string f in Directory.EnumerateFiles(path))
                {
                    extension = GetFileExtension(f);
                    // The extension is looked up as " .ext " in the space-separated list built in
                    // GetFilesCount, so "c" cannot match inside ".docx".
                    if (allExtensions.IndexOf(" ." + extension + " ") != -1)
                    {
                        dirFilesList.Add(f);
                        allFiles++;
                        // The list returned here holds exactly maxFilesCount rounded up. Any
                        // remaining folders are not visited.
                        if (allFiles >= maxFilesCount)//reached max files count
                        {
                            maxFilesReached = 1;
                            return dirFilesList;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                //Log errors
                this.LogReadingError(path, e.Message);

            }

            //Then, search recursively
            for (int x = 0; x < size; x++)
            {
                //First subdirs
                try
                {
                    // Only this folder's direct children are listed here. Deeper levels are
                    // reached when the loop gets to their index in dirsList.
                    foreach (string d in Directory.EnumerateDirectories(dirsList[x], "*", SearchOption.TopDirectoryOnly))
                    {
                        // Folders added here are picked up by later passes of the outer loop,
                        // because size grows with dirsList.
                        dirsList.Add(d);
                        size++;

                        //Then files in subdirs
                        try
                        {
                            foreach (string f in Directory.EnumerateFiles(d))
                            {
                                extension = GetFileExtension(f);
                                if (allExtensions.IndexOf(" ." + extension + " ") != -1)
                                {
                                    dirFilesList.Add(f);
                                    allFiles++;
                                    if (allFiles >= maxFilesCount)//reached max files count
                                    {
                                        maxFilesReached = 1;
                                        return dirFilesList;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            this.LogReadingError(d, e.Message);
                        }

                    }
                }
                catch (Exception e)
                {
                    this.LogReadingError(dirsList[x], e.Message);
                }

            }


            return dirFilesList;
        }

        /// <summary>
        /// Returns the extension in lower case without its dot. For example, "Report.PDF" gives
        /// "pdf". A file with no extension gives "", which matches nothing in the lists.
        /// </summary>
        protected string GetFileExtension(string filePath)
        {

            return Path.GetExtension(filePath).Replace(".", "").ToLower();
        }

        /// <summary>
        /// Writes only the paths of files that were read, one per log line.
        /// </summary>
        public void LogResultFiles()
        {
            foreach (var entry in this.dicFiles)
            {
                this.LogToFile(entry.Key);
            }
        }

        public void StartTimer()
        {
            this.stopWatch.Restart();
        }
        public void StopTimer()
        {
            this.stopWatch.Stop();
            TimeSpan ts = this.stopWatch.Elapsed;
            // Format the TimeSpan value.
            this.elapsedTime = String.Format("{0:00}:{1:00}.{2:00}",ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            this.stopWatch.Reset();
        }

        /// <summary>
        /// Reads allFilesList in order and stores each result in dicFiles. Oversized files are
        /// skipped without being counted or moving the progress bar. Files of types it does not
        /// handle are skipped the same way. A reader error is caught and logged, but the file still
        /// counts as read.
        /// </summary>
        public void GetFilesText()
        {
            int filesReadCount = 0;

            foreach (string filePath in this.allFilesList)
            {
                string extension = GetFileExtension(filePath);
                string fileText = "";
                //First check if file is to big
                int bigFile = CheckSizeLimit(filePath, extension);

                if (bigFile != 1)
                {
                    try
                    {
                        // The " .ext " lookup in the padded list keeps short extensions such as
                        // "t" or "c" from matching inside longer ones.
                        if (textFileExtensions.Contains(" ." + extension + " "))
                        {
                            fileText = GetTextFromTxt(filePath);
                        }
                        else if (extension == "doc")
                        {
                            fileText = GetTextFromDoc(filePath);
                        }
                        else if (extension == "xls" || extension == "ppt")
                        {
                            fileText = GetTextFilterReader(filePath);
                        }
                        else if (extension == "docx")
                        {
                            fileText = GetTextFromDocx(filePath);
                        }
                        else if (extension == "odt")
                        {
                            fileText = GetTextFromOdt(filePath);
                            
                        }
                        else if (extension == "xlsx")
                        {
                            fileText = GetTextFromXlsx(filePath);

                        }
                        else if (extension == "pptx")
                        {
                            fileText = GetTextFromPptx(filePath);

                        }
                        else if (extension == "pdf")
                        {
                            fileText = GetTextFromPdf(filePath);
                        }
                        else if (extension == "rtf")
                        {
                            fileText = GetTextFromRtf(filePath);
                        }
                        else
                        {
                            // File Type not contemplated
                            continue;
                        }

                        // Most readers catch their own errors and return "", so an unreadable file
                        // is usually stored with empty text rather than left out.
                        dicFiles[filePath] = fileText;
                    }
                    catch(Exception e)
                    {
                        this.LogReadingError(filePath, e.Message + " Main");
                        //Continue to next file
                    }

                    filesReadCount++;
                    // Depends on filesCount, filesReadAdvance and filesReadStep, which GetAllText
                    // sets before calling this method.
                    if (this.filesCount < 100)
                    {
                        // With 7 files, filesReadAdvance is 100 / 7 = 14, so each file moves the
                        // bar 14 steps, 98 steps in all.
                        for (int i = 1; i <= filesReadAdvance; i++)
                        {
                            AdvanceProgressBar();
                        }
                    }
                    else if (filesReadCount % filesReadStep == 0)
                    {
                        this.AdvanceProgressBar();
                    }
                    

                    // The check comes after counting, so with maxFiles at 50 the loop ends after
                    // the 51st file is read.
                    if (filesReadCount > maxFiles)
                    {
                        this.maxFilesReached = 1;
                        
                        break;
                    }


                }

            }

            // The result is always assigned, even when the list was empty, so it reads "0" in that
            // case.
            strFilesCount = filesReadCount.ToString();
        }

        /// <summary>
        /// The step is queued on the main thread because the view controller updates the bar there.
        /// </summary>
        void AdvanceProgressBar()
        {
            this.viewController.BeginInvokeOnMainThread(() =>
            {
                viewController.ProgressBarStep();
            });
        }

        /// <summary>
        /// Returns 1 when the file is larger than the preference limit, otherwise 0. PDF files use
        /// PBoxPdfSize, default 10 MB. All others use PBoxFileSize, default 100 MB.
        /// </summary>
        protected int CheckSizeLimit(string filePath, string fileExtension)
        {
            // Use FileInfo object.
            FileInfo info = new FileInfo(filePath);

            // Integer division truncates the size to whole megabytes. For example, a 10.9 MB file
            // counts as 10 and passes a limit of 10. A file gone since it was listed counts as 0, and
            // its reader logs the error.
            long fileSize = info.Exists ? info.Length / 1048576 : 0;//size in MB

            int maxFileSize = 0;

            if (fileExtension == "pdf")
            {
                maxFileSize = Preferences.Get("PBoxPdfSize", 10);
            }
            else
            {
                maxFileSize = Preferences.Get("PBoxFileSize", 100);
            }

            // The test is strictly greater than, so a file of exactly the limit in whole megabytes
            // is still read.
            if (fileSize > maxFileSize)
            {
                //File is too big
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Writes each path followed by its full text, with a separator line between entries.
        /// </summary>
        public void LogAllFile()
        {
            foreach(KeyValuePair<string,string> entry in this.dicFiles)
            {
                this.LogToFile(entry.Key + "\r\n" + entry.Value);
                this.LogToFile("\n=================================\n");
            }
        }

        /// <summary>
        /// Runs one complete load in this order: clear the log, reset the results, start the timer,
        /// enumerate, set the progress pacing, read the files, stop the timer, and report on the
        /// main thread. Enumeration must come first, because both the pacing values and
        /// GetFilesText depend on filesCount and allFilesList.
        /// </summary>
        public void GetAllText(string folderPath)
        {
            this.ClearLogFile();
            this.allFilesList = Enumerable.Empty<string>();
            // Uses a new dictionary so that texts from an earlier folder are not carried into this
            // result.
            this.dicFiles = new Dictionary<string, string>();
            this.maxFilesReached = 0;

            this.StartTimer();
            this.filesCount = this.GetFilesCount(folderPath);
            
            if(this.filesCount == -1)
            {
                return;
            }
            
             // Below 100 files, each file covers several bar steps. At 100 or more, several files
             // share one step. Either way the bar moves about 100 steps in total.
             if (this.filesCount < 100)
            {
                if (this.filesCount == 0)
                {
                    this.filesReadAdvance = 100;
                }
                else
                {
                    this.filesReadAdvance = 100 / this.filesCount;
                    if (filesReadAdvance == 0)
                    {
                        filesReadAdvance = 1;
                    }
                }
                
            }
            else 

            {

                this.filesReadStep = this.filesCount / 100;
                if (filesReadStep == 0)
                {
                    filesReadStep = 1;
                }
            }

             

            this.GetFilesText();

            this.StopTimer();

            this.viewController.BeginInvokeOnMainThread(() =>
            {
                // Passes dicFiles, the read count, the elapsed time and the limit flag to the view
                // controller on the main thread.
                this.viewController.LoadFilesCompleted(strFilesCount, dicFiles, elapsedTime, maxFilesReached);
            });
        }

        /// <summary>
        /// Picks the decoding from the file's byte order mark before reading the whole file.
        /// </summary>
        public string GetTextFromTxt(string filePath)
        {
            try
            {
                Encoding ec = GetTextFileEncoding(filePath);
                return File.ReadAllText(filePath, ec);
            }
            catch(Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue to next file
                return "";
            }
        }

        public string GetTextFromRtf(string filePath)
        {
            try
            {
                Encoding ec = GetTextFileEncoding(filePath);
                string text = File.ReadAllText(filePath, ec);
                // The raw RTF is decoded like plain text first, and only then are its control
                // words removed.
                return NorroVik.RichTextStripper.StripRichTextFormat(text);
            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue to next file
                return "";
            }
            
        }

        /// <summary>
        /// Opens the package read-only and loads the main document part as plain XML. The "w"
        /// prefix is registered so that the XPath queries can name WordprocessingML elements.
        /// </summary>
        public string GetTextFromDocx(string filePath)
        {
            StringBuilder textBuilder = new StringBuilder();
            try
            {
                using (WordprocessingDocument wdDoc = WordprocessingDocument.Open(filePath, false))
                {
                    //Manage namespace of document
                    NameTable nt = new NameTable();
                    XmlNamespaceManager nsManager = new XmlNamespaceManager(nt);
                    nsManager.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                    XmlDocument xmlDoc = new XmlDocument(nt);
                    xmlDoc.Load(wdDoc.MainDocumentPart.GetStream());

                    //Get text of all paragraphs
                    XmlNodeList paragraphNodes = xmlDoc.SelectNodes("//w:p", nsManager);
                    foreach (XmlNode paragraphNode in paragraphNodes)
                    {
                        XmlNodeList textNodes = paragraphNode.SelectNodes(".//w:t", nsManager);
                        foreach (System.Xml.XmlNode textNode in textNodes)
                        {
                            // Text runs within a paragraph are joined with no separator, because a
                            // single word can be split across several runs.
                            textBuilder.Append(textNode.InnerText);
                        }
                        textBuilder.Append(System.Environment.NewLine);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue To next file
                return "";
            }
            return textBuilder.ToString();
        }


        public string GetTextFromDoc(string filePath)
        {

            try
            {
                return "";

            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue to next file
                return "";
            }


        }

        /// <summary>
        /// Joins words with single spaces and ends each page with "\r\n". The closing TrimEnd
        /// removes the trailing space and line break after the last page.
        /// </summary>
        public string GetTextFromPdf(string filePath)
        {
            StringBuilder textBuilder = new StringBuilder();

            try
            {
                using (UglyToad.PdfPig.PdfDocument pdfDoc = UglyToad.PdfPig.PdfDocument.Open(filePath))
                {
                   
                    foreach (UglyToad.PdfPig.Content.Page pdfPage in pdfDoc.GetPages())
                    {
                        foreach (UglyToad.PdfPig.Content.Word pdfWord in pdfPage.GetWords())
                        {
                            textBuilder.Append(pdfWord.Text + " ");
                        }
                        textBuilder.Append("\r\n");
                    }
                }
            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue To next file
                return "";
            }

            return textBuilder.ToString().TrimEnd();
        }

        public string GetTextFilterReader(string filePath)
        {
            try
            {

                string fileText = "";

                // Used for .xls and .ppt files. The whole text is taken in one ReadToEnd, and the
                // reader is disposed when that finishes.
                using (TextReader reader = new IFilterTextReader.FilterReader(filePath))
                {
                    fileText = reader.ReadToEnd();
                }

                return fileText;

            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue to next file
                return "";
            }
        }

        /// <summary>
        /// Writes each non-empty sheet as comma-separated rows. Each sheet's rows are followed by a
        /// single space before the next sheet.
        /// </summary>
        public string GetTextFromXlsx(string filePath)
        {
            string excelText = "";
            try
            {
                using (var package = new ExcelPackage(new FileInfo(filePath)))
                {
                    package.Compatibility.IsWorksheets1Based = false;
                    // Worksheets are made zero-based just above, so the loop runs j from 0 to
                    // count minus one.
                    int worksheetsCount = package.Workbook.Worksheets.Count;
                    for (int j = 0; j < worksheetsCount; j++)
                    {
                        ExcelWorksheet worksheet = package.Workbook.Worksheets[j];


                        // A sheet with no used cells has no Dimension and is skipped.
                        if (worksheet.Dimension == null)
                        {
                            continue;
                        }
                        int totalRows, totalCols;
                        try
                        {
                            totalRows = worksheet.Dimension.End.Row;
                            totalCols = worksheet.Dimension.End.Column;
                        }
                        catch (Exception)//Continue if no valid dimensions
                        {   
                            continue;
                        }


                        StringBuilder sb = new StringBuilder();
                        for (int rowNum = 1; rowNum <= totalRows; rowNum++)
                        {

                            // Every row is read from column 1 to the last used column. Empty cells
                            // become empty fields, so a row with A="x", B empty and C=3 gives
                            // "x,,3".
                            var r = worksheet.Cells[rowNum, 1, rowNum, totalCols];
                            var csvRow = from c in r select c.Value == null ? string.Empty : c.Value.ToString();
                            sb.AppendLine(string.Join(",", csvRow));
                        }
                        excelText = excelText + sb.ToString() + " ";
                    }

                }
                return excelText;
            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue To next file
                return "";
            }
        }

        /// <summary>
        /// Adds the text body of each shape on every slide, one shape per line, in slide order.
        /// </summary>
        public string GetTextFromPptx( string filePath)
        {
            string pptxText = "";
            try {
            using (IPresentation presentation = Presentation.Open(filePath))
            {
            //To get all the slides from presentation.
            ISlides slides = presentation.Slides;
            foreach (ISlide slide in slides)
            {
                // Pictures, tables and groups are slide items but not shapes, and hold no text body.
                foreach (ISlideItem item in slide.Shapes)
                {
                    if (item is IShape shape)
                        pptxText += shape.TextBody.Text + "\n";
                }
            }
            }
            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue To next file
                return "";
            }

            return pptxText;
            
        }

        /// <summary>
        /// An ODT file is a zip archive. The text is taken from content.xml with its tags removed.
        /// Name is the last segment of the entry path, so any entry called content.xml matches, and
        /// the last one read is kept.
        /// </summary>
        protected string GetTextFromOdt(string filePath)
        {
            string odtText = "";
            try
            {
                using (var file = ZipFile.Open(filePath, ZipArchiveMode.Read))
                {
                    foreach (var entry in file.Entries)
                    {
                        if (entry.Name == "content.xml")
                        {
                            using (Stream stream = entry.Open())
                            using (var reader = new StreamReader(stream))
                            {
                                string content = reader.ReadToEnd();                                
                                odtText = StripHTML(content);
                            }
                        }
                    }
                }
                return odtText;
            }
            catch (Exception e)
            {
                this.LogReadingError(filePath, e.Message);
                //Continue To next file
                return "";
            }

        }

        /// <summary>
        /// Replaces each paragraph end with a line break, then deletes every tag. The pattern
        /// "&lt;.*?&gt;" is non-greedy, so "&lt;a&gt;x&lt;b&gt;" loses its two tags but keeps "x".
        /// </summary>
        public static string StripHTML(string input)
        {
            input = input.Replace("</text:p>", "\n");//Keep break lines
            return Regex.Replace(input, "<.*?>", String.Empty);
        }

        /// <summary>
        /// Reads up to the first 4 bytes and compares them with known byte order marks. The checks
        /// run in order and the first match wins. A file shorter than 4 bytes leaves zeros in the
        /// unread places. With no match, Encoding.Default is used.
        /// </summary>
        protected Encoding GetTextFileEncoding(string filename)
        {
            byte[] buffer = new byte[4];
            using (FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read))
                file.Read(buffer, 0, 4);

            if (buffer[0] == 0x2b && buffer[1] == 0x2f && buffer[2] == 0x76)
                return Encoding.UTF7;
            if (buffer[0] == 0xef && buffer[1] == 0xbb && buffer[2] == 0xbf)
                return Encoding.UTF8;
            if (buffer[0] == 0xff && buffer[1] == 0xfe)
                return Encoding.Unicode; //UTF-16LE
            if (buffer[0] == 0xfe && buffer[1] == 0xff)
                return Encoding.BigEndianUnicode; //UTF-16BE
            if (buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 0xfe && buffer[3] == 0xff)
                return Encoding.UTF32;

            return Encoding.Default;
        }

        /// <summary>
        /// Opens and closes the log on every call, so each line is on disk as soon as the call
        /// returns.
        /// </summary>
        public void LogToFile(string logText)
        {
            using (var fs = new FileStream(this.logFile, FileMode.Append, FileAccess.Write))
            using (var sw = new StreamWriter(fs, Encoding.UTF8))
            {
                sw.WriteLine("{0}", logText);
            }
        }

        /// <summary>
        /// Each entry takes one line of the form "MM/dd/yyyy HH:mm:ss Error reading file
        /// &lt;path&gt;: &lt;message&gt;".
        /// </summary>
        public void LogReadingError(string filePath, string errorMessage)
        {
            string time = GetCurrentTimeString();
            this.LogToFile(time + " Error reading file " + filePath + ": " + errorMessage);
        }

        protected string GetCurrentTimeString()
        {
            return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// A StreamWriter opened on a path without the append flag creates or overwrites the file,
        /// so this empties the log.
        /// </summary>
        public void ClearLogFile()
        {
            using (StreamWriter stw = new StreamWriter(this.logFile))
            {
                stw.Flush();
            }

        }
    }

}
