// Stand-in for Xamarin.Mac's WebKit, which these machines can't have: only the members that the
// program calls. The page's text goes to the console, and the page to webview.html in the working
// folder, where a browser can open it.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using AppKit;
using Foundation;

namespace WebKit
{
    public enum WKNavigationType
    {
        LinkActivated = 0,
        Other = -1
    }

    public enum WKNavigationActionPolicy
    {
        Cancel,
        Allow
    }

    public class WKNavigationAction : NSObject
    {
        internal WKNavigationAction(WKNavigationType navigationType, string url)
        {
            NavigationType = navigationType;
            Request = new NSUrlRequest(new NSUrl(url));
        }

        public WKNavigationType NavigationType { get; }

        public NSUrlRequest Request { get; }
    }

    public class WKNavigationDelegate : NSObject
    {
        public virtual void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
        {
            decisionHandler(WKNavigationActionPolicy.Allow);
        }
    }

    public class WKWebView : NSView
    {
        string html = "";

        public WKNavigationDelegate NavigationDelegate { get; set; }

        public void LoadHtmlString(string htmlString, NSUrl baseUrl)
        {
            if (!Allows(WKNavigationType.Other, "about:blank"))
                return;
            html = htmlString;
            File.WriteAllText("webview.html", html);
            Console.WriteLine("[page] " + Text(html));
        }

        public NSPrintOperation PrintOperation(NSPrintInfo printInfo)
        {
            return new NSPrintOperation(Text(html));
        }

        /// <summary>
        /// A link on the page is activated: the navigation delegate decides, as WebKit asks it.
        /// </summary>
        internal void Click(string url)
        {
            if (!html.Contains(url))
                Console.WriteLine("[?] no link to " + url + " on the page");
            else if (Allows(WKNavigationType.LinkActivated, url))
                Console.WriteLine("[page] opened " + url);
        }

        bool Allows(WKNavigationType navigationType, string url)
        {
            WKNavigationActionPolicy policy = WKNavigationActionPolicy.Allow;
            NavigationDelegate?.DecidePolicy(this, new WKNavigationAction(navigationType, url), decision => policy = decision);
            return policy == WKNavigationActionPolicy.Allow;
        }

        static string Text(string html)
        {
            string text = Regex.Replace(html, "<(head|style)\\b.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<(br|p|li|div|tr|h\\d)\\b[^>]*>", " ", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return Regex.Replace(text, "\\s+", " ").Trim();
        }
    }
}
