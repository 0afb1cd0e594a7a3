// Stand-in for Xamarin.Mac's AppKit, which these machines can't have: only the members that the
// program calls. NSApplication builds what the main storyboard describes and runs a console loop
// in place of the screen; README.md tells the events it takes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;
using WebKit;

namespace AppKit
{
    public class NSApplication : NSObject
    {
        const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly object endOfInput = new object();
        static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>
        {
            { "textField", typeof(NSTextField) }, { "button", typeof(NSButton) }, { "comboBox", typeof(NSComboBox) },
            { "toolbarItem", typeof(NSToolbarItem) }, { "wkWebView", typeof(WKWebView) }
        };
        static BlockingCollection<object> queue = new BlockingCollection<object>();
        static Assembly program;
        static Dictionary<string, XElement> elements;
        static NSViewController presented;
        static WKWebView webView;

        public static NSApplication SharedApplication { get; } = new NSApplication();

        public NSWindow MainWindow { get; private set; }

        public NSApplicationDelegate Delegate { get; private set; }

        /// <summary>
        /// Empty here; the real NSApplication.Init sets up the Xamarin.Mac runtime before any
        /// AppKit use.
        /// </summary>
        public static void Init()
        {
        }

        public static void Main(string[] args)
        {
            Launch(Assembly.GetEntryAssembly());
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    Post(line);
                Post(endOfInput);
            }) { IsBackground = true }.Start();
            while (true)
                Handle(queue.Take());
        }

        /// <summary>
        /// Builds what the storyboard named in Info.plist describes, as Cocoa does at launch.
        /// </summary>
        public static void Launch(Assembly programAssembly)
        {
            program = programAssembly;
            queue = new BlockingCollection<object>();
            presented = null;
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XElement plistKey = XDocument.Load(Path.Combine(folder, "Info.plist")).Descendants("key").First(k => k.Value == "NSMainStoryboardFile");
            XDocument storyboard = XDocument.Load(Path.Combine(folder, ((XElement)plistKey.NextNode).Value + ".storyboard"));
            elements = storyboard.Descendants().Where(e => e.Attribute("id") != null).ToDictionary(e => (string)e.Attribute("id"));

            XElement application = storyboard.Descendants("application").First();
            SharedApplication.Delegate = (NSApplicationDelegate)Create(Destination(Connections(application, "outlet").First()));
            XElement windowScene = elements[(string)storyboard.Root.Attribute("initialViewController")];
            NSWindowController windowController = (NSWindowController)Create(windowScene);
            windowController.Window = new NSWindow((string)windowScene.Element("window").Attribute("title"), windowController);
            NSViewController viewController = (NSViewController)Create(Destination(Connections(windowScene, "segue").First()));
            viewController.ViewDidLoad();
            windowController.Window.ContentViewController = viewController;
            viewController.View.Window = windowController.Window;
            SharedApplication.MainWindow = windowController.Window;
            windowController.WindowDidLoad();
            SharedApplication.Delegate.DidFinishLaunching(new NSNotification());
        }

        /// <summary>
        /// Queues an input line, or an action for the main thread.
        /// </summary>
        public static void Post(object item)
        {
            queue.Add(item);
        }

        /// <summary>
        /// Runs the main loop on the calling thread until done, or false after the timeout.
        /// </summary>
        public static bool RunUntil(Func<bool> done, int timeoutMilliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > timeoutMilliseconds)
                    return false;
                if (queue.TryTake(out object item, 20))
                    Handle(item);
            }
            return true;
        }

        /// <summary>
        /// A modal panel's answer: the next input line, while queued actions go on running.
        /// </summary>
        internal static string ReadLine(string prompt)
        {
            Console.WriteLine(prompt);
            while (true)
            {
                object item = queue.Take();
                if (item is string line)
                    return line;
                if (item == endOfInput)
                {
                    queue.Add(endOfInput);
                    return "";
                }
                Handle(item);
            }
        }

        internal static void Dismiss(NSViewController controller)
        {
            if (presented == controller)
            {
                presented = null;
                Console.WriteLine("[closed] " + controller.GetType().Name);
            }
        }

        static void Handle(object item)
        {
            try
            {
                if (item == endOfInput)
                    Terminate();
                else if (item is Action action)
                    action();
                else
                    Event(((string)item).Trim());
            }
            catch (Exception e)
            {
                Console.WriteLine("[exception] " + (e.InnerException ?? e).Message);
            }
        }

        static void Event(string line)
        {
            XElement menuItem = elements.Values.FirstOrDefault(e => e.Name == "menuItem" && (string)e.Attribute("title") == line);
            int equals = line.IndexOf('=');
            if (line.Length == 0)
                return;
            if (line.StartsWith("click "))
                webView.Click(line.Substring(6).Trim());
            else if (menuItem != null && Connections(menuItem, "segue").Any())
                Present(Destination(Connections(menuItem, "segue").First()));
            else if (menuItem != null)
                SendAction((string)Connections(menuItem, "action").First().Attribute("selector"));
            else if (equals > 0)
                Outlet(presented ?? SharedApplication.MainWindow.ContentViewController, line.Substring(0, equals)).ConsoleValue = line.Substring(equals + 1);
            else
                SendAction(line);
        }

        /// <summary>
        /// Sends an action as Cocoa does: to a presented dialog, then along the main window's chain.
        /// </summary>
        static void SendAction(string selector)
        {
            NSWindow window = SharedApplication.MainWindow;
            foreach (NSObject target in new NSObject[] { presented, window.ContentViewController, window.WindowController, SharedApplication.Delegate })
            {
                MethodInfo method = target?.GetType().GetMethods(members).FirstOrDefault(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == selector);
                if (method != null)
                {
                    method.Invoke(target, new object[] { SharedApplication });
                    return;
                }
            }
            if (selector == "terminate:")
                Terminate();
            else
                Console.WriteLine("[?] nothing answers " + selector);
        }

        static void Terminate()
        {
            SharedApplication.Delegate.WillTerminate(new NSNotification());
            Environment.Exit(0);
        }

        static void Present(XElement scene)
        {
            presented = (NSViewController)Create(scene);
            presented.ViewDidLoad();
            IEnumerable<string> values = Connections(scene, "outlet").Select(o => (string)o.Attribute("property"))
                .Select(name => name + "=" + Outlet(presented, name).ConsoleValue);
            Console.WriteLine("[" + presented.GetType().Name + "] " + string.Join(" ", values));
        }

        static NSObject Create(XElement element)
        {
            Type type = program.GetTypes().First(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == (string)element.Attribute("customClass"));
            NSObject instance = (NSObject)(type.GetConstructor(new[] { typeof(IntPtr) }) != null
                ? Activator.CreateInstance(type, IntPtr.Zero) : Activator.CreateInstance(type));
            foreach (XElement outlet in Connections(element, "outlet"))
            {
                NSObject control = (NSObject)Activator.CreateInstance(kinds[Destination(outlet).Name.LocalName]);
                webView = control as WKWebView ?? webView;
                type.GetProperty((string)outlet.Attribute("property"), members).SetValue(instance, control);
            }
            return instance;
        }

        static NSControl Outlet(NSObject owner, string name)
        {
            return (NSControl)owner.GetType().GetProperty(name, members).GetValue(owner);
        }

        static IEnumerable<XElement> Connections(XElement element, string kind)
        {
            return element.Elements("connections").Elements(kind);
        }

        static XElement Destination(XElement connection)
        {
            return elements[(string)connection.Attribute("destination")];
        }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }
    }

    public class NSWindow : NSObject
    {
        string title;

        internal NSWindow(string title, NSWindowController windowController)
        {
            this.title = title;
            WindowController = windowController;
        }

        public string Title
        {
            get { return title; }
            // The setter prints the title to the console; the real window shows it in its title
            // bar.
            set { title = value; Console.WriteLine("[title] " + value); }
        }

        public NSWindowController WindowController { get; }

        public NSViewController ContentViewController { get; internal set; }
    }

    public class NSWindowController : NSObject
    {
        public NSWindowController(IntPtr handle) : base(handle)
        {
        }

        public NSWindow Window { get; internal set; }

        public NSViewController ContentViewController => Window.ContentViewController;

        public virtual void WindowDidLoad()
        {
        }
    }

    public class NSViewController : NSObject
    {
        public NSViewController(IntPtr handle) : base(handle)
        {
        }

        public virtual NSObject RepresentedObject { get; set; }

        public NSView View { get; } = new NSView();

        public virtual void ViewDidLoad()
        {
        }

        /// <summary>
        /// Only forgets the controller and prints a line when it is the one presented; the real
        /// method closes the presented sheet or window.
        /// </summary>
        public void DismissController(NSViewController viewController)
        {
            NSApplication.Dismiss(viewController);
        }
    }

    public class NSView : NSObject
    {
        public NSWindow Window { get; internal set; }
    }

    public class NSControl : NSView
    {
        public string StringValue { get; set; } = "";

        /// <summary>
        /// What the console shows and sets: the text, a button's state, a combo box's index.
        /// </summary>
        internal virtual string ConsoleValue
        {
            get { return StringValue; }
            set { StringValue = value; }
        }
    }

    public class NSTextField : NSControl
    {
    }

    public class NSComboBox : NSTextField
    {
        public long SelectedIndex { get; set; } = -1;

        internal override string ConsoleValue
        {
            get { return SelectedIndex.ToString(); }
            set { SelectedIndex = long.Parse(value); }
        }
    }

    public enum NSCellStateValue : long
    {
        Off = 0,
        On = 1
    }

    public class NSButton : NSControl
    {
        public NSCellStateValue State { get; set; }

        internal override string ConsoleValue
        {
            get { return ((long)State).ToString(); }
            set { State = (NSCellStateValue)long.Parse(value); }
        }
    }

    public class NSToolbarItem : NSObject
    {
        public bool Enabled { get; set; } = true;
    }

    public class NSTextView : NSView
    {
        public bool RichText { get; set; }

        public string Value { get; set; } = "";

        /// <summary>
        /// Always appends at the end of Value; the real NSTextView inserts at the insertion point,
        /// replacing any selection.
        /// </summary>
        public void InsertText(NSObject text)
        {
            Value += text.ToString();
        }
    }

    public class NSAlert : NSObject
    {
        public string MessageText { get; set; }

        public string InformativeText { get; set; }

        public NSView AccessoryView { get; set; }

        public long RunModal()
        {
            Console.WriteLine("[alert] " + MessageText + ": " + InformativeText);
            if (AccessoryView is NSTextField field)
                field.StringValue = NSApplication.ReadLine("[alert] type the text, or an empty line:");
            // Always the first button's code, 1000; the real alert returns the code of the button
            // the user clicks.
            return 1000;
        }
    }

    public class NSSavePanel : NSObject
    {
        public string Title { get; set; } = "Save";

        public string[] AllowedFileTypes { get; set; }

        public NSUrl Url { get; private set; }

        public virtual long RunModal()
        {
            string line = NSApplication.ReadLine("[" + Title + "] type a path, or an empty line to cancel:");
            if (line.Trim().Length == 0)
                return 0;
            Url = new NSUrl(new Uri(System.IO.Path.GetFullPath(line.Trim())).AbsoluteUri);
            return 1;
        }

        public void BeginSheet(NSWindow window, Action<long> resultCallback)
        {
            // Calls the handler at once, before returning; the real BeginSheet returns right away
            // and calls it when the sheet ends.
            resultCallback(RunModal());
        }
    }

    public class NSOpenPanel : NSSavePanel
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel { Title = "Open" };

        public bool CanChooseFiles { get; set; } = true;

        public bool CanChooseDirectories { get; set; }

        public NSUrl[] Urls => new[] { Url };

        public override long RunModal()
        {
            long result = base.RunModal();
            if (result == 1 && !CanChooseFiles && !Directory.Exists(Url.Path))
            {
                Console.WriteLine("[Open] not a folder: " + Url.Path);
                return 0;
            }
            return result;
        }
    }

    public class NSPrintInfo : NSObject
    {
    }

    public class NSPrintPanel : NSObject
    {
        public long RunModalWithPrintInfo(NSPrintInfo printInfo)
        {
            return NSApplication.ReadLine("[Print] type a printer name, or an empty line to cancel:").Trim().Length == 0 ? 0 : 1;
        }
    }

    /// <summary>
    /// The printer is a device: its stand-in prints the page's text on the console.
    /// </summary>
    public class NSPrintOperation : NSObject
    {
        readonly string text;

        internal NSPrintOperation(string text)
        {
            this.text = text;
        }

        public bool RunOperation()
        {
            Console.WriteLine("[printer] " + text);
            return true;
        }
    }
}

namespace CoreFoundation
{
    // FileLoader names this namespace and calls nothing in it.
    class DispatchQueue
    {
    }
}
