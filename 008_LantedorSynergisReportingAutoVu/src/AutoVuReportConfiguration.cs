using System;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// The configuration of the LPR reports: they run only against the directory (not offline).
    /// </summary>
    public class AutoVuReportConfiguration : DefaultReportConfiguration
    {
        public AutoVuReportConfiguration(Type reportType)
            : base(reportType)
        {
        }
    }
}
