// Stand-in for the framework's string extensions (the framework assembly is not here).
using System;
using System.Globalization;
using System.Linq;

namespace Lantedor
{
    public static class StringExtensions
    {
        public static string FormatInvariant(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// The text with each line indented by one tab.
        /// </summary>
        public static string Tabify(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            return string.Join("\r\n", lines.Select(line => line.Length == 0 ? line : "\t" + line));
        }

        /// <summary>
        /// Ordinal comparison ignoring case; two nulls are equal.
        /// </summary>
        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
