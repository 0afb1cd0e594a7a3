using Foundation;
using System.CodeDom.Compiler;

namespace NorroVik
{
	[Register ("ViewController")]
	partial class ViewController
	{
		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckBoxCase { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton CheckBoxMatch { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSComboBox ComboBoxOrder { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField TextFieldBrowse { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField TextFieldSearch { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		WebKit.WKWebView WebView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (TextFieldBrowse != null) {
				TextFieldBrowse.Dispose ();
				TextFieldBrowse = null;
			}

			if (TextFieldSearch != null) {
				TextFieldSearch.Dispose ();
				TextFieldSearch = null;
			}

			if (WebView != null) {
				WebView.Dispose ();
				WebView = null;
			}

			if (ComboBoxOrder != null) {
				ComboBoxOrder.Dispose ();
				ComboBoxOrder = null;
			}

			if (CheckBoxCase != null) {
				CheckBoxCase.Dispose ();
				CheckBoxCase = null;
			}

			if (CheckBoxMatch != null) {
				CheckBoxMatch.Dispose ();
				CheckBoxMatch = null;
			}
		}
	}
}
