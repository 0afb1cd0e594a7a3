// Stand-in for Xamarin.Mac's Foundation, which these machines can't have: only the members that
// the program calls, with NSApplication's console loop in place of Cocoa's run loop.
using System;
using AppKit;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public string Name { get; }

        public RegisterAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public string Selector { get; }

        public ActionAttribute(string selector)
        {
            Selector = selector;
        }
    }

    public class NSObject : IDisposable
    {
        public NSObject()
        {
        }

        public NSObject(IntPtr handle)
        {
        }

        /// <summary>
        /// Queues the action on the main thread's loop, as Cocoa does, even when called from it.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            NSApplication.Post(action);
        }

        public void Dispose()
        {
        }
    }

    public class NSNotification : NSObject
    {
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString(string value)
        {
            this.value = value;
        }

        public static explicit operator NSString(string value)
        {
            return new NSString(value);
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string urlString)
        {
            AbsoluteString = urlString;
        }

        public string AbsoluteString { get; }

        public string Path => new Uri(AbsoluteString).LocalPath;
    }

    public class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url)
        {
            Url = url;
        }

        public NSUrl Url { get; }
    }
}
