/*
 * Runs end-to-end checks of the program. One test starts the built executable as a child process;
 * every other test builds an App, writes sample documents with Docs and feeds it input lines. The
 * tests then check what was printed, the page written as webview.html, the texts kept in the
 * view's dicFiles, the search results, the toolbar arrows and the stored preferences. App switches
 * the process's working folder and console output, so the tests run one at a time, as the assembly
 * attribute in App.cs sets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using AppKit;
using Xamarin.Essentials;
using Xunit;

namespace NorroVik.Tests
{
    public class JobTests
    {
        /// <summary>
        /// The arguments come in pairs of relative name and text. For example, "a.txt", "one",
        /// "sub/c.md", "x" writes two files and creates the subfolder.
        /// </summary>
        static string Docs(params string[] namesAndTexts)
        {
            string folder = App.NewFolder();
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                string path = Path.Combine(folder, namesAndTexts[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, namesAndTexts[i + 1]);
            }
            return folder;
        }

        /// <summary>
        /// Reads the toolbar item's Enabled through reflection, because the arrow properties on the
        /// window controller are non-public.
        /// </summary>
        static bool Arrow(App app, string name)
        {
            return ((NSToolbarItem)typeof(WindowController).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app.Window)).Enabled;
        }

        [Fact]
        public void StartShowsTheFreeTitleAndHomePageAndQuitEndsIt()
        {
            // The child process runs in its own folder, so the preferences.txt checked at the end
            // is the one it wrote.
            string folder = App.NewFolder();
            File.WriteAllText("/Users/Shared/log.txt", "an old error");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorroVik.exe") + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Quit is sent before the output is read, so ReadToEnd returns once the process
                // has ended and closed its output.
                process.StandardInput.WriteLine("Quit TormeRa");
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(20000));
                Assert.Equal(0, process.ExitCode);
                Assert.Contains("[title] TormeRa - Free Version", output);
                Assert.Contains("Choose a folder", output);
            }
            // A run that only started and quit is expected to leave preferences.txt holding the
            // default of ten results per file.
            Assert.Contains("PBoxResultsPerFile=10", File.ReadAllText(Path.Combine(folder, "preferences.txt")));
            // The stale error written before the start is expected to be gone, so starting empties
            // the shared log.
            Assert.Equal("", File.ReadAllText("/Users/Shared/log.txt"));
        }

        [Fact]
        public void ChoosingAFolderReadsItAndItsSubfoldersWithTheProgressBar()
        {
            App app = new App();
            // Four files sit in three folder levels, but the page is expected to report three
            // read, with c.md the one whose text says it is not read.
            string docs = Docs("a.txt", "one", "b.cs", "two", "sub/c.md", "not read", "sub/deeper/d.log", "three");
            app.Read(docs);
            // Read only waited for the flag to leave 1; 2 is the value a finished load is expected
            // to leave.
            Assert.Equal(2, app.View.flagIsSearchDone);
            Assert.Contains("100%", app.Output.ToString());
            Assert.Contains("3 files are read in", app.Html);
            Assert.Contains("ready for your search", app.Html);
            // dicFiles maps each read file's full path to its text, files two levels down
            // included.
            Assert.Equal("three", app.View.dicFiles[Path.Combine(docs, "sub/deeper/d.log")]);
            // The chosen folder is remembered in lastBrowseURL.txt, the same file App's
            // constructor can seed.
            Assert.Equal(docs, File.ReadAllText(Path.Combine(app.Folder, "lastBrowseURL.txt")));
        }

        [Fact]
        public void EachFileTypeIsReadBigFilesSkippedAndBrokenOnesLogged()
        {
            App app = new App();
            // big.txt holds 2 × 1048576 x characters before the search words, while BoxFileSize is
            // set to 1 below, and the test expects it left out. broken.docx is not a zip, so
            // reading it must fail.
            string docs = Docs("sample.txt", "The gamma ray burst in the txtsample.", "code.c", "int gamma ray; // csample",
                "big.txt", new string('x', 2 * 1048576) + " gamma ray", "broken.docx", "not a zip");
            // Each sample copied from the data folder beside the test binaries is expected to
            // contain its extension followed by "sample".
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data")))
                File.Copy(file, Path.Combine(docs, Path.GetFileName(file)));
            // The size limit is changed before the read, so it applies to this load.
            app.Send("Preferences...", "BoxFileSize=1", "ButtonOk:");
            app.Read(docs);

            // For each type, First takes whichever read file has that extension, and its text must
            // hold the marker, such as "rtfsample".
            foreach (string type in new[] { "txt", "c", "rtf", "pdf", "docx", "xlsx", "xls", "ppt", "pptx", "odt" })
                Assert.Contains(type + "sample", app.View.dicFiles.First(f => f.Key.EndsWith("." + type)).Value);
            // The pattern lets any characters, newlines included, come between the first slide's
            // marker and the second slide's text, so both slides must be read in that order.
            Assert.Matches("pptxsample(.|\n)*Second slide text", app.View.dicFiles[Path.Combine(docs, "sample.pptx")]);
            Assert.False(app.View.dicFiles.ContainsKey(Path.Combine(docs, "big.txt")));
            string results = app.Search("gamma ray");
            // The result page is expected to count ten files holding the words, with big.txt not
            // among them.
            Assert.Contains("10 files", results);

            app.Send("showErrors:");
            // The unreadable file appears on the error page under its full path.
            Assert.Contains("Error reading file " + Path.Combine(docs, "broken.docx"), app.Html);
        }

        [Fact]
        public void ATypeClearedInPreferencesIsLeftOutOfTheNextLoad()
        {
            App app = new App();
            string docs = Docs("a.txt", "text", "b.c", "source", "c.rtf", "{\\rtf1 rich}");
            // With CheckTxt cleared, the assertion expects only c.rtf to be read, so b.c is left
            // out along with a.txt.
            app.Send("Preferences...", "CheckTxt=0", "ButtonOk:");
            app.Read(docs);
            Assert.Equal(new[] { Path.Combine(docs, "c.rtf") }, app.View.dicFiles.Keys.ToArray());
        }

        [Fact]
        public void ReloadReadsTheFolderInTheFieldAgain()
        {
            string docs = Docs("a.txt", "first");
            // Passing the folder seeds lastBrowseURL.txt, so a reload has a folder to read without
            // one being chosen first.
            App app = new App(docs);
            // The file is written after the App starts, so a count of two shows the reload read
            // the folder again.
            File.WriteAllText(Path.Combine(docs, "b.txt"), "second");
            app.Send("ButtonReload:");
            app.WaitFor(() => app.View.flagIsSearchDone == 2);
            Assert.Equal(2, app.View.dicFiles.Count);
            // Keeps the dictionary object itself. Its count stays 2 after the next load, which
            // shows a load replaces dicFiles rather than refilling it.
            var searched = app.View.dicFiles;

            string other = Docs("c.txt", "third");
            // Refresh with a different folder in the field reads that folder in place of the old
            // one.
            app.Send("TextFieldBrowse=" + other, "ButtonRefresh:");
            app.WaitFor(() => app.View.flagIsSearchDone == 2);
            Assert.Equal("third", app.View.dicFiles.Values.Single());
            Assert.Equal(2, searched.Count);

            // An empty field leaves nothing to reload.
            app.Send("TextFieldBrowse=", "reload:");
            Assert.Contains("Nothing to reload!", app.Output.ToString());
        }

        [Fact]
        public void ALoadRefusesOtherWorkAndStopEndsIt()
        {
            App app = new App();
            string docs = Docs();
            // Forty files of 2 × 1048576 characters keep the load busy, so the input that follows
            // arrives while it runs.
            for (int i = 0; i < 40; i++)
                File.WriteAllText(Path.Combine(docs, i + ".txt"), new string('y', 2 * 1048576));
            // Open, reload and search all come during the load, and each is expected to print its
            // own refusal.
            app.Send("selectFolder:", docs, "ButtonOpen:", "ButtonReload:", "TextFieldSearch=yy", "ButtonSearch:");
            Assert.Contains("Another search is in process!", app.Output.ToString());
            Assert.Contains("Nothing to reload!", app.Output.ToString());
            Assert.Contains("Please wait until all files are processed.", app.Output.ToString());

            // Waiting for 1% makes sure the load is reporting progress before it is stopped.
            app.WaitFor(() => app.Output.ToString().Contains(" 1%"));
            app.Send("ButtonStop:");
            // Runs the loop with a condition that never holds, giving the stop time to take effect
            // before the flag is read.
            NSApplication.RunUntil(() => false, 1000);
            // A stopped load is expected to leave no folder loaded, so the search that follows
            // asks for one.
            Assert.Equal(0, app.View.flagIsSearchDone);
            app.Send("ButtonSearch:");
            Assert.Contains("Please choose a folder.", app.Output.ToString());
        }

        [Fact]
        public void SearchFindsTheWordsInEachFileAndMarksThem()
        {
            App app = new App();
            // "a" is expected to count as no search words, and "quick" to be refused because no
            // folder has been read.
            app.Send("TextFieldSearch=a", "ButtonSearch:", "TextFieldSearch=quick", "newSearch:");
            Assert.Contains("Please enter search words.", app.Output.ToString());
            Assert.Contains("Please choose a folder.", app.Output.ToString());

            string docs = Docs("a.txt", "The quick brown fox. The Quick Brown dog. A quick browning.", "b.txt", "Only a slow fox.");
            app.Read(docs);
            NSWindow window = NSApplication.SharedApplication.MainWindow;
            // The main window is set to null by reflection while the results arrive, then restored
            // before the arrows are read.
            PropertyInfo mainWindow = typeof(NSApplication).GetProperty("MainWindow");
            // The results come while the app is not active, with no main window.
            app.Send("TextFieldSearch=quick brown", "ButtonSearch:");
            mainWindow.SetValue(NSApplication.SharedApplication, null);
            app.WaitFor(() => app.Html.Contains("matches of"));
            mainWindow.SetValue(NSApplication.SharedApplication, window);
            // The results page went into history, so the back arrow is enabled.
            Assert.True(Arrow(app, "ArrowLeftDesign"));
            string results = app.Html;
            // With case ignored and partial words allowed, a.txt holds three matches: "quick
            // brown", "Quick Brown" and the start of "quick browning".
            Assert.Contains("3 matches of", results);
            Assert.Contains("in 1 files", results);
            // The marked text keeps the case it has in the file.
            Assert.Contains("<span class='found'>Quick Brown</span>", results);
            // b.txt has no match, so it is not listed.
            Assert.DoesNotContain("b.txt", results);
            Assert.Contains("Nothing was found for", app.Search("purple cow"));
        }

        [Fact]
        public void CaseWholeWordOrderAndResultsPerFileChangeWhatIsFound()
        {
            App app = new App();
            string docs = Docs("a.txt", "The quick brown fox. The Quick Brown dog. A quick browning.",
                "b.txt", "A long text: " + new string('-', 300) + " with one quick brown in it.");
            app.Read(docs);
            app.Send("CheckBoxCase=1");
            // With case on, only "Quick Brown" in a.txt matches, since b.txt holds only the
            // lowercase form.
            Assert.Contains("1 matches of", app.Search("Quick Brown"));
            app.Send("CheckBoxCase=0", "CheckBoxMatch=1");
            // With case off and whole words on, "browning" no longer counts, so two matches in
            // a.txt and one in b.txt make three.
            Assert.Contains("3 matches of", app.Search("quick brown"));
            // searchResult holds each file's matches under its full path.
            Assert.Equal(2, app.View.searchResult[Path.Combine(docs, "a.txt")].Count);

            app.Send("ComboBoxOrder=1");
            // Order 1 is expected to list b.txt, the larger file because of its 300 dashes, first.
            string bySize = app.Search("quick brown");
            Assert.True(bySize.IndexOf("b.txt") < bySize.IndexOf("a.txt"));
            app.Send("ComboBoxOrder=0");
            string standard = app.Search("quick brown");
            string first = app.View.dicFiles.Keys.First();
            // Order 0 is expected to keep the order in which dicFiles lists the files.
            Assert.True(standard.IndexOf(first) < standard.IndexOf(app.View.dicFiles.Keys.Last()));

            // Setting the stored preference directly, without the dialog, caps the next search at
            // one match per file.
            Preferences.Set("PBoxResultsPerFile", 1);
            app.Search("quick brown");
            Assert.Single(app.View.searchResult[Path.Combine(docs, "a.txt")]);
        }

        [Fact]
        public void AResultLinkShowsTheFragmentInItsFilesText()
        {
            App app = new App();
            // The match sits more than 400 characters from either end, so seeing both the opening
            // and closing words shows the whole text is displayed.
            string text = "Opening words. " + new string('.', 400) + " The quick brown fox & more. " + new string('.', 400) + " Closing words.";
            string docs = Docs("a.txt", text);
            app.Read(docs);
            app.Search("brown fox");

            // Clicks the context link of match 0 in a.txt, with the path escaped as in a URL.
            app.Send("click context:0:" + Uri.EscapeDataString(Path.Combine(docs, "a.txt")));
            Assert.Contains("Opening words.", app.Html);
            Assert.Contains("Closing words.", app.Html);
            // The match's paragraph is expected to carry the id point1 and green text.
            Assert.Contains("<p id='point1'><font color='green'>", app.Html);
            // The ampersand from the file is escaped in the page, while the match keeps its
            // marking.
            Assert.Contains("quick <span class='found'>brown fox</span> &amp; more", app.Html);

            // back: returns to the results page.
            app.Send("back:");
            Assert.Contains("1 matches of", app.Html);
        }

        [Fact]
        public void HistoryMovesThroughThePagesAndSetsTheArrows()
        {
            App app = new App();
            // Only the start page is in history, so neither arrow is enabled.
            Assert.False(Arrow(app, "ArrowLeftDesign") || Arrow(app, "ArrowRightDesign"));
            app.Send("help:");
            Assert.Contains("TormeRa Help", app.Html);
            Assert.True(Arrow(app, "ArrowLeftDesign"));
            Assert.False(Arrow(app, "ArrowRightDesign"));

            app.Send("ArrowLeft:");
            Assert.Contains("Choose a folder", app.Html);
            Assert.False(Arrow(app, "ArrowLeftDesign"));
            Assert.True(Arrow(app, "ArrowRightDesign"));
            // Stepping back from the first page stays on it.
            app.Send("back:");
            Assert.Contains("Choose a folder", app.Html);

            // forward: returns to the newest page, so the right arrow turns off.
            app.Send("forward:");
            Assert.Contains("TormeRa Help", app.Html);
            Assert.False(Arrow(app, "ArrowRightDesign"));
        }

        [Fact]
        public void HomeAndBlankShowTheirPages()
        {
            App app = new App();
            app.Send("ButtonBlank:");
            // The blank page is an empty HTML string.
            Assert.Equal("", app.Html);
            app.Send("ButtonHome:");
            Assert.Contains("Choose a folder", app.Html);
        }

        [Fact]
        public void SaveWritesTheCurrentPageAndCancelWritesNothing()
        {
            App app = new App();
            // The line after ButtonSave: is the file name answered in the save dialog.
            app.Send("help:", "ButtonSave:", "saved.html");
            Assert.Contains("TormeRa Help", File.ReadAllText(Path.Combine(app.Folder, "saved.html")));
            // An empty name cancels the save, so saved.html stays the only match.
            app.Send("saveResult:", "");
            Assert.Single(Directory.GetFiles(app.Folder, "saved*"));
        }

        [Fact]
        public void EditActionsGoThroughTheClipboard()
        {
            App app = new App();
            // Cut empties the field, so the search sees no words; pasting brings them back, and
            // the search then fails only for lack of a folder.
            app.Send("TextFieldSearch=abc", "ButtonCut:", "ButtonSearch:");
            Assert.Contains("Please enter search words.", app.Output.ToString());
            app.Send("ButtonPaste:", "ButtonSearch:");
            Assert.Contains("Please choose a folder.", app.Output.ToString());
            // Copy keeps the field and fills the clipboard, so after Clear a paste restores the
            // words.
            app.Send("ButtonCopy:", "Clear", "ButtonSearch:");
            Assert.Contains("Please enter search words.", app.Output.ToString());
            app.Send("ButtonPaste:", "ButtonSearch:");
            Assert.Contains("Please choose a folder.", app.Output.ToString());
        }

        [Fact]
        public void PreferencesShowsTheStoredValuesOkSavesAndCancelDrops()
        {
            App app = new App();
            app.Send("Preferences...");
            // The defaults are ten results per file, file size 100, PDF size 10 and text files on.
            Assert.Contains("BoxResultsPerFile=10 BoxFileSize=100 BoxPdfSize=10 CheckTxt=1", app.Output.ToString());
            app.Send("BoxResultsPerFile=5", "ButtonOk:");
            // Cancel drops both changes, so 5 and CheckPdf=1 remain.
            app.Send("Preferences...", "BoxResultsPerFile=7", "CheckPdf=0", "ButtonCancel:");
            app.Send("Preferences...");
            Assert.Contains("BoxResultsPerFile=5", app.Output.ToString());
            Assert.Contains("CheckPdf=1", app.Output.ToString());
            // An empty file size is expected to fall back to 100, while the PDF change is kept.
            app.Send("BoxFileSize=", "CheckPdf=0", "ButtonOk:", "Preferences...");
            Assert.Contains("BoxFileSize=100 BoxPdfSize=10", app.Output.ToString());
            Assert.Contains("CheckPdf=0", app.Output.ToString());
        }

        [Fact]
        public void PrintPrintsTheShownPageAndCancelPrintsNothing()
        {
            App app = new App();
            // The line after ButtonPrint: names the printer, and the printed text is the page's
            // text with its tags removed.
            app.Send("help:", "ButtonPrint:", "office printer");
            Assert.Contains("[printer] TormeRa Help", app.Output.ToString());
            // An empty printer name cancels. Send cleared Output, so no printer line means nothing
            // was printed.
            app.Send("ButtonPrint:", "");
            Assert.DoesNotContain("[printer]", app.Output.ToString());
        }

        [Fact]
        public void RefusedLicenseKeysAreWarnedOfAndTheFreeLimitStays()
        {
            App app = new App();
            app.Send("License...", "");
            // An empty key and this refused key each count as wrong, giving 2.
            app.Send("license:", "ABCD-1234-EFGH-5678");
            Assert.Contains("The license key was not accepted.", app.Output.ToString());
            Assert.Equal(2, app.View.counterWrongLicense);
            Assert.Equal("TormeRa - Free Version", app.Window.Window.Title);

            string docs = Docs();
            // Sixty files against the free version's limit of fifty.
            for (int i = 0; i < 60; i++)
                File.WriteAllText(Path.Combine(docs, i + ".txt"), "text " + i);
            app.Read(docs);
            Assert.Contains("50 of", app.Html);
            Assert.Contains("The free version reads at most 50 files.", app.Html);
        }

        [Fact]
        public void RichTextKeepsItsTextAndDropsItsControls()
        {
            string rtf = "{\\rtf1\\ansi\\ansicpg1252{\\fonttbl{\\f0 Arial;}}{\\colortbl;\\red0\\green0\\blue0;}{\\*\\generator Writer;}" +
                "{\\info{\\title Secret}}{\\pict 0a0b}Caf\\'e9 \\uc1\\u8364?5\\par a\\tab b \\{c\\}\\\\\n d\\line e}";
            Assert.Equal("Café €5\na\tb {c}\\ d\ne", RichTextStripper.StripRichTextFormat(rtf));
        }
    }
}
