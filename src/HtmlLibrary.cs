/*
 * Holds the program's fixed HTML: a header that opens the document and defines the style classes
 * the search results use, a footer that closes it, the home and help pages, a progress bar
 * template, and messages about the license and the file limits. The pages and messages are only
 * body content, so they get their styles only when placed between htmlHeader and htmlFooter.
 */
namespace NorroVik
{
    /// <summary>
    /// The program's pages and messages, plain HTML without script.
    /// </summary>
    public class HtmlLibrary
    {
        /// <summary>
        /// The classes match ClassSearchText's markup: .file styles a file name line, .found a
        /// highlighted match and .outlined the searched words in the summary line.
        /// </summary>
        public string htmlHeader = "<html><head><meta charset='utf-8'><style>" +
            "body { font-family: Helvetica, Arial, sans-serif; font-size: 14px; }" +
            ".outlined { border: 1px solid #888; padding: 0 3px; }" +
            ".file { font-weight: bold; margin-top: 12px; }" +
            ".found { color: #c00000; font-weight: bold; }" +
            "a { color: #202020; text-decoration: none; }" +
            "</style></head><body>";

        public string htmlFooter = "</body></html>";

        /// <summary>
        /// Already HTML, with &amp;gt; escaped, so it must be inserted as it is and not encoded
        /// again.
        /// </summary>
        public string homePage = "<h2>TormeRa</h2>" +
            "<p>1. Choose a folder with the Open button or File &gt; Select Folder. TormeRa reads the text of every document in it and in its subfolders.</p>" +
            "<p>2. Type the words to find and press Search.</p>" +
            "<p>3. Click a found fragment to see it in its file's text.</p>";

        /// <summary>
        /// The limits 50 and 20,000 are written out here and again in the messages below, so a
        /// change of limit means editing every one of them.
        /// </summary>
        public string helpPage = "<h2>TormeRa Help</h2>" +
            "<p><b>Browse</b>, <b>Open</b>, Select Folder: choose a folder; its files and those of its subfolders are read, with a progress bar.</p>" +
            "<p><b>Reload</b>, <b>Refresh</b>: read the folder in the folder field again. <b>Stop</b>: end a running read; the folder must then be read again before a search.</p>" +
            "<p><b>Search</b>: find the words as typed, at least two characters. <b>Case sensitive</b> tells capitals apart, <b>Match whole word</b> finds only whole words, " +
            "and the order puts the files in standard order or largest first. Click a fragment to see it in its file's text.</p>" +
            "<p><b>Back</b> and <b>Forward</b> move through the pages shown, <b>Home</b> shows the first page, <b>Blank</b> an empty page. " +
            "<b>Save</b> writes the page to a file, <b>Print</b> prints it. <b>Cut</b>, <b>Copy</b>, <b>Paste</b> and Clear edit the search field. " +
            "Show Errors lists the files that could not be read. License enters a license key.</p>" +
            "<p><b>Preferences</b>: the results shown per file; the largest file read, and the largest pdf, in MB; " +
            "the file types read: text and source files, rtf, pdf, docx, xls, xlsx, ppt, pptx and odt.</p>" +
            "<p>The free version reads at most 50 files of a folder; the full version reads up to 20,000.</p>";

        /// <summary>
        /// {0} is the bar's width in pixels out of 200, {1} the percent.
        /// </summary>
        public string progressBar = "<div style='width: 200px; border: 1px solid #888;'>" +
            "<div style='width: {0}px; height: 12px; background: #4a7fc1;'></div></div>{1}%";

        public string licenseKeyMessage = "<p>Thank you! Your license key is accepted: TormeRa now reads up to 20,000 files.</p>";

        /// <summary>
        /// Begins with a line break, so it reads as a new line after whatever text it follows;
        /// maxFilesFreeVersion does the same.
        /// </summary>
        public string maxFilesFullVersion = "<br>TormeRa reads at most 20,000 files: please choose a smaller folder.";

        public string maxFilesFreeVersion = "<br>The free version reads at most 50 files. Enter a license key to read up to 20,000 files.";
    }
}
