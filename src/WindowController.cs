/*
 * Window controller that routes toolbar buttons and menu actions to the view controller, checks
 * the license once the window loads, and drives back and forward navigation over the shared page
 * history. The arrows' enabled state is derived from historyCounter and the list length, and the
 * navigation actions end in CheckHistoryCounter.
 */
using System;
using Foundation;
using AppKit;
using TormeRa;
using UglyToad.PdfPig;
using Xamarin.Essentials;

namespace NorroVik
{
    public partial class WindowController : NSWindowController
    {
        /// <summary>
        /// Chooses in SaveResult between a sheet on this window and a separate modal panel; true by
        /// default.
        /// </summary>
        public bool ShowSaveAsSheet { get; set; } = true;
        /// <summary>
        /// Taken from the content view controller in WindowDidLoad; the actions forward through it.
        /// </summary>
        private ViewController viewController;
        //licensing
        private FastSecurity fastSecurity = new FastSecurity();

        public WindowController (IntPtr handle) : base (handle)
        {
        }

        public override void WindowDidLoad()
        {
            // Must be set before CheckLicense, which writes the license state into it.
            viewController = ContentViewController as ViewController;
            CheckLicense();
            DisableArrows();
        }
        //******************************************
        //Public methods
        //******************************************
        public void ChangeTitle(string title)
        {
            Window.Title = title;
        }

        public void CheckLicense()
        {
            // 1 means licensed; any other value keeps the free title and the loader's default file
            // limit.
            viewController.appLicense = fastSecurity.CheckLicense();
            if (viewController.appLicense == 1)
            {
                ActivateFullVersion();
            }
            else
            {
                ChangeTitle("TormeRa - Free Version");
            }
        }

        public void ActivateFullVersion()
        {
            ChangeTitle("TormeRa 3.2");
            // Raises the loader's file cap to 20,000, the figure LoadFilesCompleted reports when
            // the limit is hit.
            viewController.fileLoader.maxFiles = 20000;
        }


        public void DisableArrows()
        {
            // Both start disabled; CheckHistoryCounter enables them once the history allows
            // moving.
            ArrowRightDesign.Enabled = false;
            ArrowLeftDesign.Enabled = false;
        }

        //*******************************************
        //Actions START
        //*******************************************

        void MoveForward()
        {
            // Moves only when a later page exists. Example: 3 pages with the counter at 1 give
            // counter 2, page 2 is shown, and since it is the last page the right arrow is
            // disabled.
            if (VariablesController.historyCounter < VariablesController.historyList.Count - 1)
            {
                VariablesController.historyCounter++;

                HistoryDisplay(VariablesController.historyList[VariablesController.historyCounter]);

                if (VariablesController.historyCounter == VariablesController.historyList.Count - 1)
                {
                    ArrowRightDesign.Enabled = false;
                }

            }
        }

        void MoveBack()
        {
            // Moves only when an earlier page exists; reaching page 0 disables the left arrow.
            if (VariablesController.historyCounter > 0)
            {
                VariablesController.historyCounter--;

                HistoryDisplay(VariablesController.historyList[VariablesController.historyCounter]);
                if (VariablesController.historyCounter == 0)
                {
                    ArrowLeftDesign.Enabled = false;
                }
            }

        }

        public void HistoryDisplay(string html)
        {
            // Replays without saving, so walking the history never adds to it.
            viewController.ChangeHtmlWithoutSaving(html);
            CheckHistoryCounter();
        }

        public void CheckHistoryCounter()
        {
            // Example: 3 pages with the counter at 0 enable only the right arrow; 1 page with the
            // counter at 0 disables both.
            if (VariablesController.historyCounter > 0)
            {
                ArrowLeftDesign.Enabled = true;
            }
            else
            {
                ArrowLeftDesign.Enabled = false;
            }
            if (VariablesController.historyCounter < VariablesController.historyList.Count-1)
            {
                ArrowRightDesign.Enabled = true;
            }
            else
            {
                ArrowRightDesign.Enabled = false;
            }
        }


        [Action("ButtonPrint:")]
        void ButtonPrint(NSObject sender)
        {
            NSPrintPanel printPanel = new NSPrintPanel();
            NSPrintInfo nsPrintInfo = new NSPrintInfo();
            // 1 is the OK response; the panel fills nsPrintInfo with the user's choices, which the
            // view then prints with.
            if (printPanel.RunModalWithPrintInfo(nsPrintInfo) == 1)
            {
                viewController.Print(nsPrintInfo);
            }
        }


        [Action("ButtonRefresh:")] 
        void ButtonRefresh(NSObject sender)
        {
            viewController.Reload();
        }

        [Action("ButtonSave:")]
        void ButtonSave(NSObject sender)
        {
            SaveResult();
        }
        void SaveResult()
        {
            NSSavePanel dlg = new NSSavePanel();
            dlg.Title = "Save Text File";
            // The panel accepts only these extensions; the content written is the current history
            // entry either way.
            dlg.AllowedFileTypes = new string[] { "txt", "html", "md", "css" };
            // The sheet returns at once and its handler saves later, only when the result is 1
            // (OK).
            if (ShowSaveAsSheet)
            {
                // Show as Cocoa Sheet
                dlg.BeginSheet(Window, (result) =>
                {
                    if (result == 1)
                    {
                        viewController.Save(dlg.Url.Path);
                    }
                });
            }
            else
            {
                // Show as popup window
                if (dlg.RunModal() == 1)
                {
                    viewController.Save(dlg.Url.Path);
                }
            }
        }

        [Action("ButtonStop:")]
        void ButtonStop(NSObject sender)
        {
            // Has an effect only while a load is running; see StopFileLoaderThread.
            viewController.StopFileLoaderThread();
        }


        [Action("ArrowLeft:")]
        void ArrowLeft(NSObject sender)
        {
            MoveBack();
        }

        [Action("ArrowRight:")]
        void ArrowRight(NSObject sender)
        {
            MoveForward();
        }


        [Action("home:")]
        public void THome(NSObject sender)
        {
            // Shows the home page and adds it to the history, then refreshes the arrows for the
            // new last entry.
            viewController.DisplayHomeWK();
            CheckHistoryCounter();
        }

        [Action("back:")]
        public void TBack(NSObject sender)
        {
            MoveBack();
        }

        [Action("forward:")]
        public void TForward(NSObject sender)
        {
            MoveForward();
        }

        [Action("license:")]
        public void TLicense(NSObject sender)
        {
            NSTextField keyField = new NSTextField();
            NSAlert alert = new NSAlert()
            {
                MessageText = "TormeRa",
                InformativeText = "Please enter your license key:",
                AccessoryView = keyField
            };
            // The key in the accessory field is tested after the alert closes, whichever button
            // closed it.
            alert.RunModal();
            // 1 accepts the key: the title changes, the file limit rises and a confirmation page
            // is shown; any other value counts as a rejected attempt.
            if (viewController.ActivateLicenseKey(keyField.StringValue) == 1)
            {
                viewController.LicenseKeyCompleted();
            }
            else
            {
                viewController.counterWrongLicense++;
                viewController.RaiseWarning("The license key was not accepted.");
            }
        }

        [Action("help:")]
        public void THelp(NSObject sender)
        {
            viewController.DisplayHelp();
            CheckHistoryCounter();
        }

        [Action("stop:")]
        public void TStop(NSObject sender)
        {
          
            viewController.StopFileLoaderThread();
        }

        [Action("reload:")]
        public void TReload(NSObject sender)
        {
            viewController.Reload();

        }


        [Action("newSearch:")]
        public void TSearch(NSObject sender)
        {
            viewController.MakeSearch();
        }


        //folder_select
        [Action("selectFolder:")]
        public void TFolder(NSObject sender)
        {
            // Opens the folder panel unless a load is running.
            viewController.Browse();
        }


        [Action("saveResult:")]
        public void TSave(NSObject sender)
        {
            SaveResult();
        }

        [Action("showErrors:")]
        public void TShowErrors(NSObject sender)
        {
            viewController.DisplayErrors();
        }

        //document blank
        [Action("ButtonBlank:")]
        void ButtonBlank(NSObject sender)
        {
            viewController.ClearWebView();
        }

        [Action("ButtonCut:")]
        void ButtonCut(NSObject sender)
        {
            viewController.Cut();
        }


        [Action("ButtonCopy:")]
        void ButtonCopy(NSObject sender)
        {
            viewController.Copy();
        }


        [Action("ButtonClear:")]
        void ButtonClear(NSObject sender)
        {
            viewController.Clear();
        }


        [Action("ButtonPaste:")]
        void ButtonPaste(NSObject sender)
        {
            // The task is not awaited; the search field updates when the clipboard read finishes.
            viewController.PasteAsync();
        }


        [Action("ButtonHome:")]
        void ButtonHome(NSObject sender)
        {
            // Same as the home menu action.
            viewController.DisplayHomeWK();
            CheckHistoryCounter();
        }

        [Action("ButtonOpen:")]
        void ButtonOpen(NSObject sender)
        {
            viewController.Browse();
        }
    }
}
