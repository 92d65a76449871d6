/*
 * Sorts a reply text into a status by comparing it with localized strings fetched by resource
 * number through TLanguage.GetString. The groups are checked in a fixed order, Success, then
 * Normal, then Error, and the first match wins. Every comparison is an exact, case-sensitive match
 * except one Normal entry, which matches any text containing its string.
 */
using System;
using System.Linq;
using System.Text;

using Lantedor.Sentinel.Resources;
namespace Lantedor.Platform.Windows.Controls.Logon
{
    /// <summary>
    /// Helper class to convert a return code string to its corresponding status.
    /// </summary>
    public class ProxyReturnCodeHelper
    {
        /// <summary>
        /// Converts the return code string to its corresponding status.
        /// </summary>
        /// <param name="testString">The return code string.</param>
        /// <returns>The status of the return code.</returns>
        public static ProxyReturnCodeStatus GetStatus(string testString)
        {
            // Null or empty input is None, with no string lookup.
            if (string.IsNullOrEmpty(testString))
            {
                return ProxyReturnCodeStatus.None;
            }

            if (IsReturnCode(testString, 5144, true) ||
                IsReturnCode(testString, 8536, true) ||
                IsReturnCode(testString, 679, true))
            {
                return ProxyReturnCodeStatus.Success;
            }
            // The substring check runs after the Success group, so a Success text that also
            // contains that string still counts as Success.
            if (IsReturnCode(testString, 11090, true) ||
                IsReturnCode(testString, 680, false))
            {
                return ProxyReturnCodeStatus.Normal;
            }
            if (IsReturnCode(testString, 671, true) ||
                IsReturnCode(testString, 672, true) ||
                IsReturnCode(testString, 673, true) ||
                IsReturnCode(testString, 674, true) ||
                IsReturnCode(testString, 675, true) ||
                IsReturnCode(testString, 974, true) ||
                IsReturnCode(testString, 2429, true) ||
                IsReturnCode(testString, 2430, true) ||
                IsReturnCode(testString, 2431, true) ||
                IsReturnCode(testString, 2438, true) ||
                IsReturnCode(testString, 671, true) ||
                IsReturnCode(testString, 7287, true) ||

                IsReturnCode(testString, 7288, true) ||
                IsReturnCode(testString, 7289, true) ||
                IsReturnCode(testString, 7290, true) ||
                IsReturnCode(testString, 7576, true) ||
                IsReturnCode(testString, 7785, true) ||
                IsReturnCode(testString, 8631, true) ||
                IsReturnCode(testString, 8632, true) ||
                IsReturnCode(testString, 9437, true) ||
                IsReturnCode(testString, 9760, true) ||

                IsReturnCode(testString, 11089, true) ||
                IsReturnCode(testString, 12097, true) ||
                IsReturnCode(testString, 678, true))
            {
                return ProxyReturnCodeStatus.Error;
            }

            // Text that matches no entry falls back to None, the same as empty input.
            return ProxyReturnCodeStatus.None;
        }

        /// <summary>
        /// The string is looked up on every call, so one classification can make up to 30 lookups;
        /// exact matches use string.Equals, which is ordinal and case-sensitive.
        /// </summary>
        private static bool IsReturnCode(string testString, int code, bool exactString = true)
        {
            string resultString = TLanguage.GetString(code);

            if (!exactString)
                return testString.Contains(resultString);

            return testString.Equals(resultString);
        }
    }
}
