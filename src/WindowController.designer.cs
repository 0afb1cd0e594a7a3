using Foundation;
using System.CodeDom.Compiler;

namespace NorroVik
{
	[Register ("WindowController")]
	partial class WindowController
	{
		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSToolbarItem ArrowLeftDesign { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSToolbarItem ArrowRightDesign { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ArrowLeftDesign != null) {
				ArrowLeftDesign.Dispose ();
				ArrowLeftDesign = null;
			}

			if (ArrowRightDesign != null) {
				ArrowRightDesign.Dispose ();
				ArrowRightDesign = null;
			}
		}
	}
}
