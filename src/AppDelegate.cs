/*
 * Application delegate registered under the name AppDelegate; its launch, termination and
 * outlet-release hooks are empty, so it adds no behavior.
 */
using AppKit;
using Foundation;

namespace NorroVik
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        public AppDelegate()
        {
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
        }

        public override void WillTerminate(NSNotification notification)
        {
        }
        void ReleaseDesignerOutlets()
        {
        }
    }
}
