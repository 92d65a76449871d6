// Stand-in for the reporting framework (the framework assembly is not here): whether an export of the report runs its
// query again for all the results (true) or exports the rows shown.
using System;

namespace Lantedor.Synergis.Reporting
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ExportFullReportAttribute : Attribute
    {
        public ExportFullReportAttribute(bool exportFullReport)
        {
            ExportFullReport = exportFullReport;
        }

        public bool ExportFullReport { get; }
    }
}
