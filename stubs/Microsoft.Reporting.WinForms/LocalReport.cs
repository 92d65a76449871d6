// Stand-in for the report viewer's local report (a renderer, not rebuilt here): the data sources a report definition is
// rendered from; it renders nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport : IDisposable
    {
        public IList<object> DataSources { get; } = new List<object>();

        /// <summary>
        /// Renders the report again from its data sources (no rendering here).
        /// </summary>
        public void Refresh()
        {
        }

        public void Dispose()
        {
            DataSources.Clear();
        }
    }
}
