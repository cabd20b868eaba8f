using System;
using System.Globalization;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// String helpers with the invariant culture and Basic-style positions (1-based, 0 for not
    /// found).
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Formats any value with the invariant culture, so numbers always use '.' and enums give
        /// their names.
        /// </summary>
        public static string ToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first character of the text, so "\r\n" gives '\r'.
        /// </summary>
        public static char ToChar(string text)
        {
            return text[0];
        }

        /// <summary>
        /// The 1-based position of the first match, or 0 when there is none.
        /// </summary>
        public static int InStr(string text, string search)
        {
            return InStr(1, text, search);
        }

        /// <summary>
        /// Like InStr(text, search), searching from the 1-based position start.
        /// </summary>
        public static int InStr(int start, string text, string search)
        {
            if (string.IsNullOrEmpty(text) || start > text.Length)
            {
                return 0;
            }

            return text.IndexOf(search ?? string.Empty, start - 1, StringComparison.Ordinal) + 1;
        }

        /// <summary>
        /// The text from the 1-based position start to the end.
        /// </summary>
        public static string Mid(string text, int start)
        {
            return text.Substring(start - 1);
        }
    }
}
