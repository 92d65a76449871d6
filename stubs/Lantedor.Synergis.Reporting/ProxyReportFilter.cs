// Stand-in for the reporting framework (the framework assembly is not here): the filters of a report answered by the
// directory.
namespace Lantedor.Synergis.Reporting
{
    public abstract class ProxyReportFilter : ReportFilterBase
    {
    }
}
