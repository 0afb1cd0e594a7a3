/*
 * Finds a literal phrase in already loaded file texts and builds the HTML result page. For each
 * file with matches it cuts a context fragment around each of the first matches, HTML-encodes it,
 * highlights the phrase and links it as context:index:escaped path. Case, whole-word and order
 * options come from the view controller's fields, which ColorizeResult reads again through
 * GetSearchRegex. The fragment lists go to the controller's searchResult, keyed by path in
 * link-index order, and the page is shown on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace TormeRa
{
    public class ClassSearchText
    {
        private NorroVik.ViewController viewController;
        private string lastSearchedWords = "";
        /// <summary>
        /// Characters of context taken on each side of a match.
        /// </summary>
        private int fragmentMargin = 100;

        public ClassSearchText(NorroVik.ViewController vc)//Constructor
        {
            this.viewController = vc;
        }

        /// <summary>
        /// Runs on the search thread; the result page is handed to the main thread.
        /// </summary>
        public void SearchText(string searchedWords, Dictionary<string, string> dicFiles)
        {
            // Set before any fragment is colorized, since ColorizeResult highlights this value,
            // not its argument.
            this.lastSearchedWords = searchedWords;
            Regex regex = this.GetSearchRegex(searchedWords);
            // Only the first resultsPerFile matches get fragments and links, while matchesCount
            // counts all of them: 25 matches with the default 10 show 10 links but add 25.
            int resultsPerFile = Preferences.Get("PBoxResultsPerFile", 10);
            IEnumerable<string> files = dicFiles.Keys;
            // Index 1 is by file size, largest first; any other keeps the load order.
            if (viewController.rankOrder == 1)
            {
                // File sizes are read from disk at search time, not from the loaded text.
                files = files.OrderByDescending(f => new FileInfo(f).Length).ToList();
            }

            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            StringBuilder html = new StringBuilder();
            int matchesCount = 0;
            foreach (string file in files)
            {
                string text = dicFiles[file];
                MatchCollection matches = regex.Matches(text);
                if (matches.Count == 0)
                {
                    continue;
                }
                matchesCount += matches.Count;
                List<string> fragments = matches.Cast<Match>().Take(resultsPerFile).Select(m => GetFragment(text, m)).ToList();
                result[file] = fragments;

                html.Append("<p class='file'>" + WebUtility.HtmlEncode(file) + "</p>");
                for (int i = 0; i < fragments.Count; i++)
                {
                    // i is the fragment's position in result[file]; escaping turns the path's
                    // spaces, quotes and colons into %-codes so the link stays one attribute
                    // value.
                    html.Append("<p><a href='context:" + i + ":" + Uri.EscapeDataString(file) + "'>" +
                                ColorizeResult(WebUtility.HtmlEncode(fragments[i])) + "</a></p>");
                }
            }

            string words = "<span class='outlined'>" + WebUtility.HtmlEncode(searchedWords) + "</span>";
            string page;
            if (result.Count == 0)
            {
                page = "Nothing was found for " + words + ".";
            }
            else
            {
                // For example: 3 matches of the words in 2 files, followed by the file blocks.
                page = matchesCount + " matches of " + words + " in " + result.Count + " files:" + html;
            }

            // Stored before the main-thread call, so the links shown index into this result.
            viewController.searchResult = result;
            viewController.BeginInvokeOnMainThread(() =>
            {
                viewController.ShowSearchResult(page);
            });
        }

        /// <summary>
        /// Marks the last searched words in an HTML-encoded fragment, by the same case and
        /// whole-word rules as the search.
        /// </summary>
        public string ColorizeResult(string fragment)
        {
            // The words are encoded too because the fragment is: searching a&b must find a&amp;b.
            Regex regex = this.GetSearchRegex(WebUtility.HtmlEncode(lastSearchedWords));
            return regex.Replace(fragment, "<span class='found'>$0</span>");
        }

        private Regex GetSearchRegex(string words)
        {
            // Escaping makes the words literal: c++ matches the text c++, not a pattern.
            string pattern = Regex.Escape(words);
            if (viewController.matchWord)
            {
                // Lookarounds instead of \b, so a phrase that starts or ends with a non-word
                // character, such as c++, still matches between spaces.
                pattern = @"(?<!\w)" + pattern + @"(?!\w)";
            }
            return new Regex(pattern, viewController.caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The text around a match, unchanged, from and to a whitespace so no word is cut.
        /// </summary>
        private string GetFragment(string text, Match match)
        {
            int start = Math.Max(0, match.Index - fragmentMargin);
            int end = Math.Min(text.Length, match.Index + match.Length + fragmentMargin);
            // With margin 100, a 5-character match at 150 first spans 50 to 255; start then moves
            // right until the character before it is whitespace and end moves left until it lands
            // on whitespace, neither past the match, and both stop at the text's ends.
            while (start > 0 && start < match.Index && !Char.IsWhiteSpace(text[start - 1]))
            {
                start++;
            }
            while (end < text.Length && end > match.Index + match.Length && !Char.IsWhiteSpace(text[end]))
            {
                end--;
            }
            return text.Substring(start, end - start);
        }
    }
}
