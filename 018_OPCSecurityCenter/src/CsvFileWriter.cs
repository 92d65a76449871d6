/*
 * Writes CSV files with the delimiter of the settings. A field that holds the delimiter, a quote or a line
 * break is quoted, its quotes doubled.
 */
using System.IO;
using System.Linq;

namespace OPC_SecurityCenter
{
    public class CsvFileWriter : StreamWriter
    {
        private readonly char delimiter;

        public CsvFileWriter(string path, char _delimiter)
            : base(path)
        {
            delimiter = _delimiter;
        }

        public void WriteRow(CsvRow row)
        {
            WriteLine(string.Join(delimiter.ToString(), row.Select(Field)));
        }

        private string Field(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value.IndexOfAny(new char[] { delimiter, '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
