// Stand-in for the framework's log file (not available here): the extra information (last entity shown, last page
// selected...) that the log of the application carries, by key; each change is written as a log line.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.IO
{
    public static class GlogFile
    {
        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(GlogFile));
        private static readonly Dictionary<string, string> s_extraInformation = new Dictionary<string, string>();

        /// <summary>
        /// Sets the extra information of a key: its label, value and category.
        /// </summary>
        public static void AddExtraInformation(string key, string label, string value, string category)
        {
            lock (s_extraInformation)
            {
                s_extraInformation[key] = string.Format("[{0}] {1}: {2}", category, label, value);
            }
            s_logger.TraceDebug("{0} [{1}] {2}: {3}", key, category, label, value);
        }

        /// <summary>
        /// Removes the extra information of the keys that start with the prefix.
        /// </summary>
        public static void ClearExtraInformationByKeyPrefix(string prefix)
        {
            lock (s_extraInformation)
            {
                foreach (string key in s_extraInformation.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                {
                    s_extraInformation.Remove(key);
                }
            }
        }
    }
}
