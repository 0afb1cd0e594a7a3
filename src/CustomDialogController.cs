/*
 * Preferences dialog: when its view loads it copies stored settings into its number boxes and
 * checkboxes, and OK writes them back before closing, while Cancel closes without writing. Each
 * control maps to one Preferences key. The fallback defaults here match the values the main view
 * writes on first launch, so a missing key reads the same as a fresh install.
 */
using System;
using AppKit;
using Foundation;
using Xamarin.Essentials;

namespace NorroVik
{
	public partial class CustomDialogController : NSViewController
	{
		public CustomDialogController (IntPtr handle) : base (handle)
		{
		}

        public override void ViewDidLoad()
        {
            //Reset all control to state retrieved from Settings
 
            BoxLastSearchedFolder.State = (NSCellStateValue)Preferences.Get("PBoxLastSearchedFolder", 0);
            // Number boxes show the stored integers as text, and SaveProperties parses that text
            // back.
            BoxResultsPerFile.StringValue = Convert.ToString(Preferences.Get("PBoxResultsPerFile", 10));
            BoxFileSize.StringValue = Convert.ToString(Preferences.Get("PBoxFileSize", 100));
            BoxPdfSize.StringValue = Convert.ToString(Preferences.Get("PBoxPdfSize", 10));
            // Checkbox states round-trip as integers, 0 for Off and 1 for On, so the cast restores
            // the state saved by SaveProperties.
            CheckDocx.State = (NSCellStateValue)Preferences.Get("PCheckDocx", 1);
            CheckOdt.State = (NSCellStateValue)Preferences.Get("PCheckOdt", 1);
            CheckPdf.State = (NSCellStateValue)Preferences.Get("PCheckPdf", 1);
            CheckPpt.State = (NSCellStateValue)Preferences.Get("PCheckPpt", 1);
            CheckPptx.State = (NSCellStateValue)Preferences.Get("PCheckPptx", 1);
            CheckRft.State = (NSCellStateValue)Preferences.Get("PCheckRft", 1);
            CheckTxt.State = (NSCellStateValue)Preferences.Get("PCheckTxt", 1);
            CheckXls.State = (NSCellStateValue)Preferences.Get("PCheckXls", 1);
            CheckXlsx.State = (NSCellStateValue)Preferences.Get("PCheckXlsx", 1);
        }

        /// <summary>
        /// A number box left empty or holding other text keeps its stored value.
        /// </summary>
        private void SaveProperties()
        {
            Preferences.Set("PBoxLastSearchedFolder", (int)BoxLastSearchedFolder.State);
            // TryParse accepts any integer, negatives included: "25" stores 25 and "-5" stores -5,
            // while "abc" leaves the old value.
            if (int.TryParse(BoxResultsPerFile.StringValue, out int resultsPerFile))
                Preferences.Set("PBoxResultsPerFile", resultsPerFile);
            if (int.TryParse(BoxFileSize.StringValue, out int fileSize))
                Preferences.Set("PBoxFileSize", fileSize);
            if (int.TryParse(BoxPdfSize.StringValue, out int pdfSize))
                Preferences.Set("PBoxPdfSize", pdfSize);
            Preferences.Set("PCheckDocx", (int)CheckDocx.State);
            Preferences.Set("PCheckOdt", (int)CheckOdt.State);
            Preferences.Set("PCheckPdf", (int)CheckPdf.State);
            Preferences.Set("PCheckPpt", (int)CheckPpt.State);
            Preferences.Set("PCheckPptx", (int)CheckPptx.State);
            Preferences.Set("PCheckRft", (int)CheckRft.State);
            Preferences.Set("PCheckTxt", (int)CheckTxt.State);
            Preferences.Set("PCheckXls", (int)CheckXls.State);
            Preferences.Set("PCheckXlsx", (int)CheckXlsx.State);
        }

        [Action("ButtonCancel:")]
        void ButtonCancel(NSObject sender)
        {
            // Nothing is written, so edits are discarded and the next load of the view shows the
            // stored values again.
            DismissController(this);
        }

        [Action("ButtonOk:")]
        void ButtonOk(NSObject sender)
        {
            // Saves first and then closes, so the values are stored even though the dialog goes
            // away.
            SaveProperties();
            DismissController(this);
        }
    }
}
