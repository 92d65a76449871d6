namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Base class of the filters of the LPR statistics reports.
    /// </summary>
    public abstract class AutoVuStatsReportFilter : AutoVuReportFilter
    {
    }
}
