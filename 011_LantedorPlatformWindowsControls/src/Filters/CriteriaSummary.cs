using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Windows.Data.Criterias
{
    /// <summary>
    /// The display text of a criteria: one or more lines, each with an optional label.
    /// </summary>
    public class CriteriaSummary
    {
        private readonly List<KeyValuePair<string, string>> m_lines = new List<KeyValuePair<string, string>>();

        public CriteriaSummary()
        {
        }

        public CriteriaSummary(string text)
        {
            Add(null, text);
        }

        /// <summary>
        /// Gets the number of lines of the summary.
        /// </summary>
        public int Count
        {
            get { return m_lines.Count; }
        }

        /// <summary>
        /// Gets the text of the lines, in order.
        /// </summary>
        public IEnumerable<string> Values
        {
            get { return m_lines.Select(line => line.Value); }
        }

        /// <summary>
        /// Adds a line to the summary.
        /// </summary>
        /// <param name="label">The label of the line, or null.</param>
        /// <param name="text">The text of the line.</param>
        public void Add(string label, string text)
        {
            m_lines.Add(new KeyValuePair<string, string>(label, text));
        }
    }
}
