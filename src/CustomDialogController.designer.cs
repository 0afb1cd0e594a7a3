using Foundation;
using System.CodeDom.Compiler;

namespace NorroVik
{
	[Register ("CustomDialogController")]
	partial class CustomDialogController
	{
		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField BoxFileSize { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton BoxLastSearchedFolder { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField BoxPdfSize { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField BoxResultsPerFile { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton ButtonApplyDesign { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckDoc { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckDocx { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckOdt { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckPdf { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckPpt { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckPptx { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckRft { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckTxt { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckXls { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckXlsx { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (BoxFileSize != null) {
				BoxFileSize.Dispose ();
				BoxFileSize = null;
			}

			if (BoxLastSearchedFolder != null) {
				BoxLastSearchedFolder.Dispose ();
				BoxLastSearchedFolder = null;
			}

			if (BoxPdfSize != null) {
				BoxPdfSize.Dispose ();
				BoxPdfSize = null;
			}

			if (BoxResultsPerFile != null) {
				BoxResultsPerFile.Dispose ();
				BoxResultsPerFile = null;
			}

			if (ButtonApplyDesign != null) {
				ButtonApplyDesign.Dispose ();
				ButtonApplyDesign = null;
			}

			if (CheckDoc != null) {
				CheckDoc.Dispose ();
				CheckDoc = null;
			}

			if (CheckDocx != null) {
				CheckDocx.Dispose ();
				CheckDocx = null;
			}

			if (CheckOdt != null) {
				CheckOdt.Dispose ();
				CheckOdt = null;
			}

			if (CheckPdf != null) {
				CheckPdf.Dispose ();
				CheckPdf = null;
			}

			if (CheckPpt != null) {
				CheckPpt.Dispose ();
				CheckPpt = null;
			}

			if (CheckPptx != null) {
				CheckPptx.Dispose ();
				CheckPptx = null;
			}

			if (CheckRft != null) {
				CheckRft.Dispose ();
				CheckRft = null;
			}

			if (CheckTxt != null) {
				CheckTxt.Dispose ();
				CheckTxt = null;
			}

			if (CheckXls != null) {
				CheckXls.Dispose ();
				CheckXls = null;
			}

			if (CheckXlsx != null) {
				CheckXlsx.Dispose ();
				CheckXlsx = null;
			}
		}
	}
}
