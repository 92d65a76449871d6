using System.Collections.Generic;
using System.Text;

namespace Lantedor.Synergis.Windows.Data.CommandLine
{
    /// <summary>
    /// Reads command lines into command line arguments.
    /// </summary>
    public static class CommandLine
    {
        /// <summary>
        /// Sets the arguments that <paramref name="tokens"/> give.
        /// </summary>
        public static void Process(Lantedor.Windows.Data.CommandLine.DefaultCommandLineArguments arguments, IEnumerable<string> tokens)
        {
            arguments.Parse(tokens);
        }

        /// <summary>
        /// Splits a command line into its arguments: blanks separate them, except inside double quotes, which are removed;
        /// a backslash before a double quote keeps the quote.
        /// </summary>
        public static string[] SplitArguments(string commandLine)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(commandLine))
            {
                return result.ToArray();
            }
            var current = new StringBuilder();
            bool quoted = false;
            bool hasToken = false;
            for (int i = 0; i < commandLine.Length; i++)
            {
                char c = commandLine[i];
                if (c == '\\' && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
                {
                    current.Append('"');
                    hasToken = true;
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                    hasToken = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (hasToken)
                    {
                        result.Add(current.ToString());
                        current.Clear();
                        hasToken = false;
                    }
                }
                else
                {
                    current.Append(c);
                    hasToken = true;
                }
            }
            if (hasToken)
            {
                result.Add(current.ToString());
            }
            return result.ToArray();
        }
    }
}
