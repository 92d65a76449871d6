// Stand-in for the framework's log formatting helpers (the framework assembly is not here): the same helpers as
// Lantedor.Utilities, under the namespace that some callers name.
using System;

namespace Lantedor.Utils
{
    public static class Utilities
    {
        public static string ToLogTime(DateTime time, bool detailed = false)
        {
            return Lantedor.Utilities.ToLogTime(time, detailed);
        }

        /// <summary>
        /// The text without its diacritics (accents), for sorting.
        /// </summary>
        public static string RemoveDiacritics(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var builder = new System.Text.StringBuilder(text.Length);
            foreach (char c in text.Normalize(System.Text.NormalizationForm.FormD))
            {
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Normalize(System.Text.NormalizationForm.FormC);
        }

        /// <summary>
        /// Whether the text is a guid.
        /// </summary>
        public static bool IsGuid(string text)
        {
            return Guid.TryParse(text, out Guid _);
        }
    }
}
