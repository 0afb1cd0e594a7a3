/*
 * Converts RTF source into plain text in one left-to-right scan. Braces save and restore a small
 * group state, and control words are read as a letter name plus an optional signed number. Each
 * control word either becomes characters (paragraph, tab, Unicode and hex escapes) or changes that
 * state. Text inside listed or starred destinations is dropped, and all formatting is discarded.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NorroVik
{
    /// <summary>
    /// Turns RTF into its plain text.
    /// </summary>
    public static class RichTextStripper
    {
        /// <summary>
        /// Destinations whose groups hold no text of the document; \* marks the others.
        /// </summary>
        private static readonly HashSet<string> hiddenDestinations = new HashSet<string>
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "listtable", "listoverridetable", "rsidtbl", "generator"
        };

        public static string StripRichTextFormat(string rtf)
        {
            StringBuilder text = new StringBuilder();
            Stack<(bool, int)> groups = new Stack<(bool, int)>();
            bool hidden = false;
            // \ucN: how many fallback characters follow each \uN, to be dropped.
            int unicodeFallback = 1;
            int fallbackLeft = 0;
            Encoding encoding = Encoding.GetEncoding(1252);
            int i = 0;

            void Append(char c)
            {
                if (hidden)
                    return;
                if (fallbackLeft > 0)
                    fallbackLeft--;
                else
                    text.Append(c);
            }

            while (i < rtf.Length)
            {
                char c = rtf[i++];
                if (c == '{')
                {
                    groups.Push((hidden, unicodeFallback));
                    // Fallback never spans a brace, so a group change ends any pending skip.
                    fallbackLeft = 0;
                }
                else if (c == '}')
                {
                    if (groups.Count > 0)
                        (hidden, unicodeFallback) = groups.Pop();
                    fallbackLeft = 0;
                }
                else if (c == '\r' || c == '\n')
                {
                    // Raw line breaks in the source are not text; only \par, \line or an escaped
                    // line break make one.
                    continue;
                }
                else if (c != '\\')
                {
                    Append(c);
                }
                else if (i < rtf.Length && Char.IsLetter(rtf[i]))
                {
                    int start = i;
                    while (i < rtf.Length && Char.IsLetter(rtf[i]))
                        i++;
                    string word = rtf.Substring(start, i - start);
                    start = i;
                    if (i < rtf.Length && rtf[i] == '-')
                        i++;
                    while (i < rtf.Length && Char.IsDigit(rtf[i]))
                        i++;
                    // Without digits TryParse leaves 0, so \par gets parameter 0; one space after
                    // the word is its delimiter and is consumed.
                    int.TryParse(rtf.Substring(start, i - start), out int parameter);
                    if (i < rtf.Length && rtf[i] == ' ')
                        i++;

                    // Control words not handled below are dropped along with their parameter;
                    // \binN skips N raw bytes so they are never read as text.
                    if (word == "par" || word == "line")
                        Append('\n');
                    else if (word == "tab")
                        Append('\t');
                    else if (word == "u")
                    {
                        Append((char)(parameter < 0 ? parameter + 65536 : parameter));
                        fallbackLeft = unicodeFallback;
                    }
                    else if (word == "uc")
                        unicodeFallback = parameter;
                    else if (word == "ansicpg")
                        encoding = Encoding.GetEncoding(parameter);
                    else if (word == "bin")
                        i += parameter;
                    else if (hiddenDestinations.Contains(word))
                        hidden = true;
                }
                else if (i < rtf.Length)
                {
                    char symbol = rtf[i++];
                    // \'hh: the two hex digits are one byte, decoded through the current code page
                    // (1252 unless \ansicpg changed it).
                    if (symbol == '\'' && i + 2 <= rtf.Length)
                    {
                        Append(encoding.GetString(new[] { Convert.ToByte(rtf.Substring(i, 2), 16) })[0]);
                        i += 2;
                    }
                    else if (symbol == '*')
                        hidden = true;
                    else if (symbol == '\\' || symbol == '{' || symbol == '}')
                        Append(symbol);
                    else if (symbol == '~')
                        Append('\u00A0');
                    else if (symbol == '\r' || symbol == '\n')
                        Append('\n');
                }
            }
            return text.ToString();
        }
    }
}
