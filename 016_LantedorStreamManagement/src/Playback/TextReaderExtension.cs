using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// Extensions to <see cref="System.IO.TextReader"/> to ease parsing data from streams
    /// </summary>
    static class TextReaderExtension
    {
        /// <summary>
        /// Read a line from the reader and extract the Boolean value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the boolean value</param>
        /// <returns>The Boolean associated to the key</returns>
        public static bool GetBooleanValue( this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            return matchResult.Success && Convert.ToBoolean(matchResult.Groups["value"].Value);
        }

        /// <summary>
        /// Read a line from the reader and extract the integer value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the integer value</param>
        /// <returns>The integer associated to the key</returns>
        public static int GetInt32Value(this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            if (matchResult.Success)
            {
                return Convert.ToInt32(matchResult.Groups["value"].Value);
            }
            return 0;
        }

        /// <summary>
        /// Read a line from the reader and extract the integer value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the Int64 value</param>
        /// <returns>The integer associated to the key</returns>
        public static long GetInt64Value(this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            if (matchResult.Success)
            {
                return Convert.ToInt64(matchResult.Groups["value"].Value);
            }
            return 0;
        }

        /// <summary>
        /// Read a line from the reader and extract the string value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the string value</param>
        /// <returns>The string associated to the key</returns>
        public static string GetStringValue(this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            if (matchResult.Success)
            {
                return matchResult.Groups["value"].Value;
            }
            return String.Empty;
        }

        /// <summary>
        /// Read a line from the reader and extract the datetime value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the datetime value</param>
        /// <returns>The datetime associated to the key</returns>
        public static DateTime GetDateTimeValue(this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            if (matchResult.Success)
            {
                return DateTime.Parse(matchResult.Groups["value"].Value, CultureInfo.InvariantCulture);
            }
            throw new Exception("was not able to parse a date time from the string");
        }

        /// <summary>
        /// Read a line from the reader and extract the guid value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the guid value</param>
        /// <returns>The guid associated to the key</returns>
        public static Guid GetGuidValue(this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            if (matchResult.Success)
            {
                return new Guid(matchResult.Groups["value"].Value);
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Read a line from the reader and extract the base64 encoded value that should follow the &lt;key: value&gt; scheme
        /// </summary>
        /// <param name="reader">The reader to read the line from</param>
        /// <param name="key">The key that represents the byte array to decode</param>
        /// <returns>The base64 decoded byte array associated to the key</returns>
        public static byte[] GetBytes(this TextReader reader, string key)
        {
            string line = reader.ReadLine();
            string matchString = String.Format("{0}: (?<value>.+) ", key);
            var matchResult = Regex.Match(line, matchString);
            if (matchResult.Success)
            {
                return Convert.FromBase64String(matchResult.Groups["value"].Value);
            }
            return null;
        }
    }
}
