/*
 * Each load replaces the whole table. Values have a trailing '\r' trimmed, so CRLF files read like
 * LF ones.
 */
using System.Collections.Generic;
using System.Text;

namespace Blaze
{
    /// <summary>
    /// Localized strings, read from UTF-8 lines of key=value.
    /// </summary>
    public static class L10n
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void LoadStrings(byte[] bytes)
        {
            strings.Clear();
            foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n'))
            {
                int separator = line.IndexOf('=');
                // The key is the text before the first '=', so "a=b=c" maps a to "b=c". Lines with
                // no '=' or starting with '=' are skipped, and a later duplicate key wins.
                if (separator > 0)
                    strings[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
            }
        }

        public static string Get(string key)
        {
            string value;
            // A missing key gives null.
            return strings.TryGetValue(key, out value) ? value : null;
        }
    }
}
