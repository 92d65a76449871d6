// Stand-in for the framework's string builder extensions (the framework assembly is not here).
using System.Globalization;
using System.Text;

namespace Lantedor
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the formatted line (invariant culture) and a line end.
        /// </summary>
        public static StringBuilder AppendLine(this StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(CultureInfo.InvariantCulture, format, args).AppendLine();
        }
    }
}
