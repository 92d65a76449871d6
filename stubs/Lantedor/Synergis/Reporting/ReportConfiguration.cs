// Stand-in for the reporting framework (the framework assembly is not here): the configuration of a report type.
using System;

namespace Lantedor.Synergis.Reporting
{
    public abstract class ReportConfiguration
    {
        protected ReportConfiguration(Type reportType)
        {
            ReportType = reportType;
        }

        public Type ReportType { get; }
    }
}
