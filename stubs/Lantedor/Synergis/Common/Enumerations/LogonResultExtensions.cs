// Stand-in for the framework's enumeration helpers (the framework assembly is not here): the text and the kind of a
// log-on outcome.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    public static class LogonResultExtensions
    {
        /// <summary>
        /// The key of the outcome's text in the string table (TLanguage.GetString).
        /// </summary>
        public static Enum TranslateEnumeration(this LogonResult result)
        {
            return result;
        }

        /// <summary>
        /// Whether the outcome is an error: anything but a success, a redirection or a request for a new token.
        /// </summary>
        public static bool IsErroneous(this LogonResult result)
        {
            return result != LogonResult.Success && result != LogonResult.Redirection && result != LogonResult.ResendTokenNeeded;
        }
    }
}
