using System;
using AppKit;
using WebKit;

namespace NorroVik
{
    /// <summary>
    /// Opens a result link ("context:index:escaped file path") as its fragment in the file's text;
    /// every other navigation, such as the pages' own loads, goes on.
    /// </summary>
    public class MyWKWebViewDelegate : WKNavigationDelegate
    {
        public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
        {
            string url = navigationAction.Request.Url.AbsoluteString;
            if (navigationAction.NavigationType == WKNavigationType.LinkActivated && url.StartsWith("context:"))
            {
                string[] parts = url.Split(new[] { ':' }, 3);
                ViewController viewController = NSApplication.SharedApplication.MainWindow?.ContentViewController as ViewController;
                viewController.DisplayFragmentContext(Uri.UnescapeDataString(parts[2]), parts[1]);
                decisionHandler(WKNavigationActionPolicy.Cancel);
                return;
            }
            decisionHandler(WKNavigationActionPolicy.Allow);
        }
    }
}
