// Stand-in for the reporting framework (the framework assembly is not here): the configuration of a report type read
// from its markings. A report whose TaskConfiguration says it needs no directory proxy runs offline.
using System;
using System.Reflection;
using Lantedor.Synergis.Common.Interfaces.Tasks;

namespace Lantedor.Synergis.Reporting
{
    public class DefaultReportConfiguration : ReportConfiguration
    {
        public DefaultReportConfiguration(Type reportType)
            : base(reportType)
        {
            TaskConfigurationAttribute configuration = reportType.GetCustomAttribute<TaskConfigurationAttribute>(true);
            SupportsOffline = configuration != null && !configuration.RequireProxy;
        }

        public bool SupportsOffline { get; }
    }
}
