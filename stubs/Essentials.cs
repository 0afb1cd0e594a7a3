// Stand-in for Xamarin.Essentials' Preferences and Clipboard, which throw on net48, and for
// Plugin.Clipboard, which isn't served: only the members that the program calls. Preferences
// persist across runs in preferences.txt in the working folder; the two clipboards are one.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string file = "preferences.txt";
        static readonly object fileLock = new object();

        public static bool ContainsKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static int Get(string key, int defaultValue)
        {
            return Load().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return Load().TryGetValue(key, out string value) ? bool.Parse(value) : defaultValue;
        }

        public static string Get(string key, string defaultValue)
        {
            return Load().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void Set(string key, int value)
        {
            Store(key, value.ToString());
        }

        public static void Set(string key, bool value)
        {
            Store(key, value.ToString());
        }

        /// <summary>
        /// A null value is written as an empty string here and reads back as ""; Xamarin.Essentials
        /// removes the key instead, so Get then returns the default.
        /// </summary>
        public static void Set(string key, string value)
        {
            Store(key, value);
        }

        static Dictionary<string, string> Load()
        {
            lock (fileLock)
            {
                return File.Exists(file)
                    ? File.ReadAllLines(file).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1])
                    : new Dictionary<string, string>();
            }
        }

        static void Store(string key, string value)
        {
            lock (fileLock)
            {
                Dictionary<string, string> all = Load();
                all[key] = value;
                File.WriteAllLines(file, all.Select(pair => pair.Key + "=" + pair.Value));
            }
        }
    }

    public static class Clipboard
    {
        internal static string text = "";

        public static Task<string> GetTextAsync()
        {
            return Task.FromResult(text);
        }
    }
}

namespace Plugin.Clipboard
{
    public static class CrossClipboard
    {
        public static SharedClipboard Current { get; } = new SharedClipboard();
    }

    public class SharedClipboard
    {
        public void SetText(string text)
        {
            Xamarin.Essentials.Clipboard.text = text;
        }
    }
}
