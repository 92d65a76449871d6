namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Base class of the filters of the LPR reports.
    /// </summary>
    public abstract class AutoVuReportFilter : ProxyReportFilter
    {
    }
}
