/*
 * Starts the program in a fresh temporary working folder and drives it by queuing input lines,
 * then spinning the main loop until a condition holds. The constructor clears the static history
 * and redirects console output before launching, so each test sees only its own pages and
 * printing. Read waits on the view's load flag, and Search waits for a new history entry.
 */
using System;
using System.IO;
using AppKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroVik.Tests
{
    /// <summary>
    /// The program as Main joins it from its storyboard, driven by the console's input lines.
    /// </summary>
    public class App
    {
        public readonly string Folder = NewFolder();
        public readonly StringWriter Output = new StringWriter();
        public readonly ViewController View;
        public readonly WindowController Window;

        public App(string lastBrowsedFolder = null)
        {
            // Files the program writes by relative name, such as webview.html, then land in this
            // test's folder.
            Directory.SetCurrentDirectory(Folder);
            if (lastBrowsedFolder != null)
                File.WriteAllText("lastBrowseURL.txt", lastBrowsedFolder);
            // The history is static and outlives earlier tests, and -1 is the counter for an empty
            // list.
            VariablesController.historyList.Clear();
            VariablesController.historyCounter = -1;
            Console.SetOut(Output);
            NSApplication.Launch(typeof(ViewController).Assembly);
            View = (ViewController)NSApplication.SharedApplication.MainWindow.ContentViewController;
            Window = (WindowController)NSApplication.SharedApplication.MainWindow.WindowController;
        }

        /// <summary>
        /// The page that the web view shows.
        /// </summary>
        public string Html => File.ReadAllText(Path.Combine(Folder, "webview.html"));

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tormera-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Types the lines, then runs the main loop until they are handled; Output holds what they
        /// printed.
        /// </summary>
        public void Send(params string[] lines)
        {
            bool done = false;
            // Clearing first leaves in Output only what this batch printed.
            Output.GetStringBuilder().Clear();
            foreach (string line in lines)
                NSApplication.Post(line);
            NSApplication.Post(new Action(() => done = true));
            Assert.True(NSApplication.RunUntil(() => done, 20000));
        }

        public void WaitFor(Func<bool> condition)
        {
            Assert.True(NSApplication.RunUntil(condition, 20000));
        }

        public void Read(string folder)
        {
            Send("selectFolder:", folder);
            // Returns once the flag has left 1, the value it holds while a load is still running.
            WaitFor(() => View.flagIsSearchDone != 1);
        }

        public string Search(string words)
        {
            string shown = VariablesController.historyList[VariablesController.historyCounter];
            Send("TextFieldSearch=" + words, "ButtonSearch:");
            // Compares by reference, so a new page counts even when its text equals the one shown.
            WaitFor(() => !ReferenceEquals(shown, VariablesController.historyList[VariablesController.historyCounter]));
            return Html;
        }
    }
}
