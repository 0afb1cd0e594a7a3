/*
 * Main window content: it reads the text of every file in a chosen folder on a background thread,
 * searches that text on another thread, and shows progress, results and help pages as HTML in a
 * web view. The field flagIsSearchDone orders the work: 0 means nothing is loaded (at start, or
 * after a stop), 1 means a load is running and browsing, reloading and searching are refused, and
 * 2 means the text in dicFiles is ready to search. The shown markup accumulates in currHtml, and
 * pages shown through ChangeHtml and the Display methods join the shared history that the window
 * controller's arrows walk.
 */
using System;
using AppKit;
using Foundation;
using System.IO;
using System.Net;
using System.Threading;
using TormeRa;
using System.Collections.Generic;
using UglyToad.PdfPig;
using WebKit;
using Syncfusion.Presentation;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Spreadsheet;
using OfficeOpenXml;
using Xamarin.Essentials;
using IFilterTextReader;
using System.Threading.Tasks;
using Plugin.Clipboard;

namespace NorroVik
{
    public partial class ViewController : NSViewController
    {
        //TormeRaXamMac Main Window Controller
        public string selectedFolderPath="";
        /// <summary>
        /// Created in ViewDidLoad with this controller passed in; the window controller raises its
        /// maxFiles for a licensed copy.
        /// </summary>
        public FileLoader fileLoader;
        public ClassSearchText classSearchText;
        /// <summary>
        /// Maps each loaded file's path to its text; DisplayFragmentContext looks files up here by
        /// path, and LoadFiles replaces the whole dictionary rather than clearing it.
        /// </summary>
        public Dictionary<string, string> dicFiles = new Dictionary<string, string>();
        /// <summary>
        /// Search hits per file path, each a list of fragments indexed by the fragment number that
        /// DisplayFragmentContext receives.
        /// </summary>
        public Dictionary<string, List<string>> searchResult;
        protected string htmlHeader;
        protected string htmlFooter;
        public HtmlLibrary htmlLibrary = new HtmlLibrary();
        public int rankOrder;
        public bool caseSensitive;
        public bool matchWord;
        /// <summary>
        /// A relative path, so the last browsed folder is kept in the process's working directory
        /// and read back at the next launch.
        /// </summary>
        private string fileBrowsePath = "lastBrowseURL.txt";
        /// <summary>
        /// Receives the latest search words on each search.
        /// </summary>
        private string fileSearchPath = "lastSearchURL.txt";
        /// <summary>
        /// progress settings
        /// </summary>
        protected int progressWidth;
        /// <summary>
        /// ProgressBarStep adds 1 to this and 2 to progressWidth per call; LoadFiles resets both to
        /// 0.
        /// </summary>
        protected int progressPercent;
        /// <summary>
        /// Markup currently in the web view; AddHtml appends to it and the Change methods replace
        /// it.
        /// </summary>
        private string currHtml;
        //threads
        private Thread fileLoaderThread;
        private Thread searchThread;
        /// <summary>
        /// Set to 1 by Browse and Reload before loading, to 2 by LoadFilesCompleted, and back to 0
        /// when StopFileLoaderThread aborts a live load.
        /// </summary>
        public int flagIsSearchDone;
        //licensing
        private FastSecurity fastSecurity = new FastSecurity();
        /// <summary>
        /// 1 for a licensed copy, set by the window controller; it picks the file-limit message in
        /// LoadFilesCompleted.
        /// </summary>
        public int appLicense;
        /// <summary>
        /// Counts keys rejected by the window controller's license dialog.
        /// </summary>
        public int counterWrongLicense;


        public ViewController (IntPtr handle) : base (handle)
        {
        }

        //test
        public string GetTextViewValue(string result)
        {
            // Round-trips the string through a fresh text view and returns the view's plain value.
            NSTextView textView = new NSTextView();
            textView.InsertText((NSString)result);
            textView.RichText = true;
            return textView.Value;
        }

        public override void ViewDidLoad()
        { 
            base.ViewDidLoad();
            fileLoader = new FileLoader(this);
            classSearchText = new ClassSearchText(this);
            WebView.NavigationDelegate = new MyWKWebViewDelegate();
            htmlHeader = htmlLibrary.htmlHeader;
            htmlFooter = htmlLibrary.htmlFooter;
            try
            {
                // Any read failure, such as the file not existing on first launch, leaves the
                // folder field empty.
                selectedFolderPath = File.ReadAllText(fileBrowsePath);
            }
            catch (Exception)
            {
                selectedFolderPath = "";
            }
            TextFieldBrowse.StringValue = selectedFolderPath;

            // Makes the home page the first history entry, so historyCounter leaves -1 before
            // LoadFilesCompleted writes into the entry at that index.
            DisplayHome();

            // First launch only: seeds every setting the preferences dialog reads, with the same
            // defaults that dialog falls back on; ShowHelpScreen decides whether DisplayHome shows
            // the help text.
            if(!Preferences.ContainsKey("PBoxLastSearchedFolder"))
            {
                Preferences.Set("PBoxLastSearchedFolder", 0);
                Preferences.Set("PBoxResultsPerFile", 10);
                Preferences.Set("PBoxFileSize", 100);
                Preferences.Set("PBoxPdfSize", 10);
                Preferences.Set("PCheckDocx", 1);
                Preferences.Set("PCheckOdt", 1);
                Preferences.Set("PCheckPdf", 1);
                Preferences.Set("PCheckPpt", 1);
                Preferences.Set("PCheckPptx", 1);
                Preferences.Set("PCheckRft", 1);
                Preferences.Set("PCheckTxt", 1);
                Preferences.Set("PCheckXls", 1);
                Preferences.Set("PCheckXlsx", 1);
                Preferences.Set("ProductId", "");
                Preferences.Set("KeyLicense", "");
                Preferences.Set("ShowHelpScreen", true);
            }
            fileLoader.ClearLogFile();
        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }

        //#####################FILE LOADER#####################################
        [Action("ButtonBrowse:")]
        void ButtonBrowse(NSObject sender)
        {
            Browse();
        }


        [Action("ButtonReload:")]
        void ButtonReload(NSObject sender)
        {
            Reload();
        }

        //####################SEARCH###########################
        [Action("ButtonSearch:")]
        void ButtonSearch(NSObject sender)
        {
            MakeSearch();
        }

        //####################LICENSING########################
        public int ActivateLicenseKey(string licenseKey)
        {
            // Returns 1 when the key is accepted; the window controller tests for exactly 1.
            return fastSecurity.ActivateLicenseKey(licenseKey);
        }

        public void LicenseKeyCompleted()
        {
            // Reaches the window controller through the app's main window to switch the title and
            // raise the file limit; the message goes through ChangeHtml, so it becomes a history
            // page.
            WindowController window = NSApplication.SharedApplication.MainWindow?.WindowController as WindowController;
            window.ActivateFullVersion();
            ChangeHtml(htmlLibrary.licenseKeyMessage);
        }

        //############################ SearchController methods ###############################################
        public void MakeSearch()
        {
            var searchedWords = TextFieldSearch.StringValue;
            // Fewer than two characters counts as no search: "a" warns, "ab" goes on. The checks
            // run in this order, so a short query warns before the folder state is looked at.
            if (searchedWords.Length < 2)
            {
                RaiseWarning("Please enter search words.");
                return;
            }
            if (flagIsSearchDone == 0)
            {
                RaiseWarning("Please choose a folder.");
                return;
            }
            if (flagIsSearchDone == 1)
            {
                RaiseWarning("Please wait until all files are processed.");
                return;
            }
            // The words are saved to lastSearchURL.txt in the working directory before the search
            // starts.
            File.WriteAllText(fileSearchPath, searchedWords);

            string result = "Searching files in foler <span class='outlined'>" + WebUtility.HtmlEncode(selectedFolderPath) + "</span>...";
            // Shown without saving, so this status line is not added to the history.
            ChangeHtmlWithoutSaving(result);
            // NSComboBox reports -1 when nothing is selected.
            rankOrder = (int)ComboBoxOrder.SelectedIndex;//0 - standard, 1 - by file size
            if (CheckBoxCase.State == NSCellStateValue.Off)
            {
                caseSensitive = false;
            }
            else
            {
                caseSensitive = true;
            }

            if (CheckBoxMatch.State == NSCellStateValue.Off)
            {
                matchWord = false;
            }
            else
            {
                matchWord = true;
            }

            // The options are stored in fields before Start; the search gets whatever dictionary
            // dicFiles holds when the thread begins.
            searchThread = new Thread(() => classSearchText.SearchText(searchedWords, dicFiles));
            // Single-threaded apartment, like the loader thread.
            searchThread.SetApartmentState(ApartmentState.STA);
            searchThread.Start();
        }

        public void RaiseWarning(string message)
        {
            // RunModal below blocks until the user dismisses the alert; the product name is the
            // title and the message goes in the informative text.
            NSAlert al = new NSAlert()
            {
                MessageText = "TormeRa",
                InformativeText = message
            };
            al.RunModal();
        }

        //#######################FILE LOADER CONTROLLER##########################

        public void Browse()
        {
            // Refused only while a load is running (flag 1); with a finished load, a new folder
            // replaces it.
            if(flagIsSearchDone!=1)
            {
                var openDialog = NSOpenPanel.OpenPanel;
                openDialog.CanChooseFiles = false;
                openDialog.CanChooseDirectories = true;
                // 1 is the OK response; a cancelled panel changes nothing.
                if (openDialog.RunModal() == 1)
                {
                    // Nab the first file
                    var url = openDialog.Urls[0];

                    if (url != null)
                    {
                        var path = url.Path;
                        TextFieldBrowse.StringValue = path;
                        // Stored in lastBrowseURL.txt so ViewDidLoad can restore it at the next
                        // launch.
                        File.WriteAllText(fileBrowsePath, path);//file RW
                        selectedFolderPath = path;
                        // Marks loading as running before the thread starts, so Browse, Reload and
                        // MakeSearch refuse more work until LoadFilesCompleted sets 2.
                        flagIsSearchDone = 1;
                        LoadFiles();
                    }
                }
            }
            else
            {
                RaiseWarning("Another search is in process!");
            }
        }

        /// <summary>
        /// Drops earlier results and clears the log, and resets the progress counters before a new
        /// load. A search still running keeps the dictionary it was given.
        /// </summary>
        protected void LoadFiles()
        {
            dicFiles = new Dictionary<string, string>();
            ClearLogFile();
            progressWidth = 0;
            progressPercent = 0;
            string result = "Reading files in folder " + WebUtility.HtmlEncode(selectedFolderPath);
            ChangeHtmlWithoutSaving(result);
            // Appends the bar at 0 width and 0 percent below the status line.
            CreateProgressBar();
            
            fileLoaderThread = new Thread(() => fileLoader.GetAllText(selectedFolderPath));
            fileLoaderThread.SetApartmentState(ApartmentState.STA);//STA needed for clipboard access
            fileLoaderThread.Start();
        }

        /// <summary>
        /// Takes the loader's count, dictionary and elapsed time, writes a summary into the page
        /// and the current history entry, and makes the files searchable by setting the flag to 2.
        /// </summary>
        public void LoadFilesCompleted(string filesCount, Dictionary<string,string> fileLoaderdicFiles, 
                                       string elapsedTime, int maxFilesReached)
        {
            string newResult;
            // 1 means the file limit cut the load short: 20,000 files for a licensed copy, 50
            // otherwise, as the message states. Only the other branch fills the bar to 100
            // percent.
            if (maxFilesReached == 1)
            {
                if (appLicense == 1)
                {
                    newResult = "20,000 of " + filesCount + " files are read in " + elapsedTime + " seconds. " + 
                                htmlLibrary.maxFilesFullVersion;
                }
                else
                {
                    newResult = "50 of " + filesCount + " files are read in " + elapsedTime + " seconds. " + 
                                htmlLibrary.maxFilesFreeVersion;
                }
            }
            else
            {
                ProgressBarCompleted();
                newResult = "<br>" + filesCount + " files are read in " + elapsedTime + " seconds";
            }

            AddHtml(newResult);
            AddHtml("<br>TormeRa is ready for your search.");

            // The summary overwrites the history entry at historyCounter rather than adding one;
            // this needs the counter to be 0 or more, which DisplayHome at startup ensures.
            currHtml = newResult;
            VariablesController.historyList[VariablesController.historyCounter] = currHtml;

            // The loaded dictionary replaces the empty one LoadFiles created, and only after this
            // does the flag allow searches.
            dicFiles = fileLoaderdicFiles;
            flagIsSearchDone = 2;
            // With the flag now 2, this returns at once without touching the thread.
            StopFileLoaderThread();
        }

        /// <summary>
        /// Acts only while loading (flag 1) and while the thread is alive; it aborts the thread and
        /// sets the flag to 0, so a folder must be loaded again before searching.
        /// </summary>
        public void StopFileLoaderThread()
        {
            if(flagIsSearchDone!=1)
                return;
            if(fileLoaderThread.IsAlive)
            {
                fileLoaderThread.Abort();
                flagIsSearchDone = 0;
            }
        }


        /// <summary>
        /// Opening the writer without append truncates contents.txt in the working directory to
        /// zero length; nothing is written.
        /// </summary>
        protected void ClearLogFile()
        {
            using (StreamWriter writer = new StreamWriter("contents.txt"))
            {
                writer.Flush();
            }
        }

        /// <summary>
        /// Reloads from the path typed in the browse field, which may differ from the last browsed
        /// one, and unlike Browse does not store it in lastBrowseURL.txt.
        /// </summary>
        public void Reload()
        {
            //check if file names are not empty and not busy right now
            string userSelectedPath = TextFieldBrowse.StringValue;

            // An empty or whitespace path and a running load both end in the same warning.
            if (!String.IsNullOrWhiteSpace(userSelectedPath) && flagIsSearchDone!=1)
            {
                selectedFolderPath = userSelectedPath;
                flagIsSearchDone = 1;
                LoadFiles();
            }
            else
            {
                RaiseWarning("Nothing to reload!");
            }
        }

        //######################HTML###########################
        public void DisplayHome()
        {
            string html;
            // ShowHelpScreen counts as true when unset; when false, a non-breaking space gives the
            // page an empty body.
            if (Preferences.Get("ShowHelpScreen", true) == true)
            {
                html = htmlLibrary.homePage;
            }
            else
            {
                html = "&nbsp;";
            }

            string result = htmlHeader + html + htmlFooter;
            currHtml = result;
            WebView.LoadHtmlString(result, null);
            // Appended at the end without dropping forward entries, unlike ChangeHtml, and the
            // counter moves to the new last entry.
            VariablesController.historyList.Add(result);
            VariablesController.historyCounter = VariablesController.historyList.Count - 1;
        }

        public void DisplayHelp()
        {
            string result = htmlHeader + htmlLibrary.helpPage + htmlFooter;
            currHtml = result;
            WebView.LoadHtmlString(result, null);
            VariablesController.historyList.Add(result);
            VariablesController.historyCounter = VariablesController.historyList.Count - 1;
        }

        /// <summary>
        /// Like DisplayHome, but shows the home page text whatever ShowHelpScreen holds.
        /// </summary>
        public void DisplayHomeWK()
        {
            string result = htmlHeader + htmlLibrary.homePage + htmlFooter;
            currHtml = result;
            WebView.LoadHtmlString(result, null);
            VariablesController.historyList.Add(result);
            VariablesController.historyCounter = VariablesController.historyList.Count - 1;
        }


        public void CreateProgressBar()
        {
            AddHtml(String.Format(htmlLibrary.progressBar, 0, 0));
        }

        /// <summary>
        /// Appends and reloads the whole accumulated markup, so each call redraws the page from
        /// currHtml.
        /// </summary>
        public void AddHtml(string html)
        {
            currHtml = currHtml + html;
            WebView.LoadHtmlString(currHtml, null);
        }

        /// <summary>
        /// Shows the markup after the shared header and records it as a new history page; when the
        /// counter is not on the last page, every page after it is removed first. Example: 5 pages
        /// with the counter at 2 give removeFrom 3, pages 3 and 4 are removed, the new page lands
        /// at 3 and the counter becomes 3. The stored entry is the markup without the header.
        /// </summary>
        public void ChangeHtml(string html)
        {
            currHtml = htmlLibrary.htmlHeader + html;
            WebView.LoadHtmlString(currHtml, null);

            // The view's own window: there is no main window while the app is not active.
            WindowController window = View.Window.WindowController as WindowController;

            if (VariablesController.historyCounter < VariablesController.historyList.Count - 1)
            {
                int removeFrom = VariablesController.historyCounter + 1;
                VariablesController.historyList.RemoveRange(removeFrom, VariablesController.historyList.Count - removeFrom);
            }
            VariablesController.historyList.Add(html);
            VariablesController.historyCounter = VariablesController.historyList.Count - 1;
            // Refreshes the back and forward arrows for the new counter.
            window.CheckHistoryCounter();
        }

        /// <summary>
        /// Replaces the page with header plus markup but leaves the history untouched; used for
        /// status text and for replaying history pages.
        /// </summary>
        public void ChangeHtmlWithoutSaving(string html)
        {
            currHtml = htmlLibrary.htmlHeader + html;
            WebView.LoadHtmlString(currHtml, null);
        }

        /// <summary>
        /// Each call advances one percent and two width units; once the width passes 200 the page
        /// is no longer redrawn. Example: call 1 gives width 2 and 1 percent, call 100 gives 200
        /// and 100, and call 101 reaches 202 and returns.
        /// </summary>
        public void ProgressBarStep()
        {
            progressPercent++;
            progressWidth = progressWidth + 2;
            if (progressWidth > 200) return;

            string bar = string.Format(htmlLibrary.progressBar, progressWidth, progressPercent);

            // The whole status page is rebuilt each step rather than appended, so one bar shows.
            string result = "Reading files in folder " + WebUtility.HtmlEncode(selectedFolderPath) + "<br>" + bar;
            ChangeHtmlWithoutSaving(result);
        }

        /// <summary>
        /// Draws the bar full, at width 200 and 100 percent, whatever count the steps reached.
        /// </summary>
        public void ProgressBarCompleted()
        {

            string bar = string.Format(htmlLibrary.progressBar, 200, 100);

            string result = "Reading files in folder " + WebUtility.HtmlEncode(selectedFolderPath) + "<br>" + bar;
            ChangeHtmlWithoutSaving(result);
        }

        public void ShowSearchResult(string resultHtml)
        {
            ChangeHtml(resultHtml);
        }

        public void Print(NSPrintInfo printInfo)
        {
            // Runs the web view's print operation with the settings chosen in the print panel.
            WebView.PrintOperation(printInfo).RunOperation();
        }

        public void ClearWebView()
        {
            // Blanks the view only; currHtml and the history keep their contents.
            WebView.LoadHtmlString("", null);
        }

        public void Save(string path)
        {
            // Writes the history entry at historyCounter, which for pages from ChangeHtml is the
            // markup without the header.
            File.WriteAllText(path,
                VariablesController.historyList[VariablesController.historyCounter]);
        }

        //for Edit menu
        public void Clear()
        {
            TextFieldSearch.StringValue = "";
        }

        public void Cut()
        {
            CrossClipboard.Current.SetText(TextFieldSearch.StringValue);
            TextFieldSearch.StringValue = "";
        }

        public void Copy()
        {
            CrossClipboard.Current.SetText(TextFieldSearch.StringValue);
        }

        public async Task PasteAsync()
        {
            // Reads the clipboard asynchronously; the field is set when the read completes.
            string result = await Clipboard.GetTextAsync();
            TextFieldSearch.StringValue = result;
        }

        //show logfile contents
        public void DisplayErrors()
        {
            // Encoding comes before the newline swap, so the inserted <br> tags stay markup while
            // any markup in the log shows as text.
            string contents = WebUtility.HtmlEncode(File.ReadAllText(fileLoader.logFile));
            var newContents = contents.Replace(Environment.NewLine, "<br>");
            ChangeHtml(newContents);
        }
        //shows context when clicked on hyperlink in html 
        public void DisplayFragmentContext(string filePath, string fragmentIndex)
        {
            //full formatted text
            string fullText = WebUtility.HtmlEncode(dicFiles[filePath]);
            //original fragment
            int fragmentIndexInt = int.Parse(fragmentIndex);
            // The full text and the fragment are both HTML-encoded, so Replace matches the
            // fragment inside the encoded text; the index must parse as an integer and fall within
            // the file's hit list.
            string fragmentFullContext = WebUtility.HtmlEncode(searchResult[filePath][fragmentIndexInt]);
            //colorized search fragment
            string result = classSearchText.ColorizeResult(fragmentFullContext);
            // Replace changes every occurrence, so a fragment repeated in the file is highlighted
            // each time, and each copy carries the id point1.
            string newText = fullText.Replace(fragmentFullContext, "<p id='point1'><font color='green'>" + result + "</font></a>");
            // Newlines become <br> after encoding so line breaks survive in the view.
            var newContents = newText.Replace(Environment.NewLine, "<br>");

            ChangeHtml(newContents);
        }
    }
}
