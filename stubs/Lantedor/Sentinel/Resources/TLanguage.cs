// Stand-in for the framework's localized string table (not available here): the texts are not here, so a string
// is shown by its id, as [id].
using System;
using System.Globalization;

namespace Lantedor.Sentinel.Resources
{
    public static class TLanguage
    {
        /// <summary>
        /// Id of the "Cancel" command's text.
        /// </summary>
        public const int CmdCancel = 2;

        /// <summary>
        /// Id of the "OK" command's text.
        /// </summary>
        public const int CmdOk = 1;

        /// <summary>
        /// The culture of the user interface's language.
        /// </summary>
        public static CultureInfo CurrentCulture => CultureInfo.CurrentUICulture;

        public static string GetString(int id)
        {
            return "[" + id.ToString(CultureInfo.InvariantCulture) + "]";
        }

        /// <summary>
        /// The texts the code names (not here either): shown by their names, as [name].
        /// </summary>
        public static string ConnectedTo => "[ConnectedTo]";

        public static string ConnectionFailed => "[ConnectionFailed]";

        public static string ErrorColon => "[ErrorColon]";

        public static string Idle => "[Idle]";

        public static string IncorrectUsernameOrPasswordPleaseRetry => "[IncorrectUsernameOrPasswordPleaseRetry]";

        public static string LoggedIn => "[LoggedIn]";

        public static string LogonQueueProgress => "[LogonQueueProgress]";

        public static string No => "[No]";

        public static string Ok => "[Ok]";

        public static string RequestTimeoutServerMightBeUnreachable => "[RequestTimeoutServerMightBeUnreachable]";

        public static string ServerLicenseIsNotValid => "[ServerLicenseIsNotValid]";

        public static string UserConnectionsAreLimitedBySystemPolicy => "[UserConnectionsAreLimitedBySystemPolicy]";

        public static string Yes => "[Yes]";

        public static string Cancel => "[Cancel]";

        public static string Reason_ => "[Reason_]";

        public static string SecAuth_CONNECT_ => "[SecAuth_CONNECT_]";

        public static string SecAuth_NOCOMMUNICATION_SAC_ => "[SecAuth_NOCOMMUNICATION_SAC_]";

        public static string Sec_BACK_SAC_ => "[Sec_BACK_SAC_]";

        public static string Sec_RETRYSIGNIN_SAC_ => "[Sec_RETRYSIGNIN_SAC_]";

        public static string Target_ => "[Target_]";

        public static string GetString(System.Enum key)
        {
            return "[" + key + "]";
        }

        /// <summary>
        /// The abbreviation of a time zone at a time: the initials of its standard or daylight name.
        /// </summary>
        public static string GetTimeZoneAbbreviation(TimeZoneInfo timeZone, System.DateTime time)
        {
            if (timeZone == null)
            {
                return string.Empty;
            }
            string name = timeZone.IsDaylightSavingTime(time) ? timeZone.DaylightName : timeZone.StandardName;
            var abbreviation = new System.Text.StringBuilder();
            foreach (string word in name.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                abbreviation.Append(char.IsLetter(word[0]) ? char.ToUpperInvariant(word[0]) : word[0]);
            }
            return abbreviation.ToString();
        }

        /// <summary>
        /// The flow direction of the user interface's language.
        /// </summary>
        public static System.Windows.FlowDirection CultureFlowDirection => CurrentCulture.TextInfo.IsRightToLeft ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

        /// <summary>
        /// The keys of the common texts.
        /// </summary>
        public enum Strings
        {
            Add
        }

        /// <summary>
        /// A duration as text, with the parts asked for: days ("2d"), then hours, minutes and seconds as h:mm:ss (leading
        /// parts not asked for are counted in the next one).
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan, bool includeDays, bool includeHours, bool includeMinutes, bool includeSeconds)
        {
            var parts = new System.Collections.Generic.List<string>();
            double rest = timeSpan.TotalSeconds;
            if (includeDays)
            {
                parts.Add(Math.Floor(rest / 86400).ToString(CultureInfo.CurrentCulture) + "d");
                rest %= 86400;
            }
            var clock = new System.Collections.Generic.List<string>();
            if (includeHours)
            {
                clock.Add(Math.Floor(rest / 3600).ToString(CultureInfo.CurrentCulture));
                rest %= 3600;
            }
            if (includeMinutes)
            {
                clock.Add(Math.Floor(rest / 60).ToString(clock.Count > 0 ? "00" : "0", CultureInfo.CurrentCulture));
                rest %= 60;
            }
            if (includeSeconds)
            {
                clock.Add(Math.Floor(rest).ToString(clock.Count > 0 ? "00" : "0", CultureInfo.CurrentCulture));
            }
            if (clock.Count > 0)
            {
                parts.Add(string.Join(":", clock));
            }
            return string.Join(" ", parts);
        }
    }
}
