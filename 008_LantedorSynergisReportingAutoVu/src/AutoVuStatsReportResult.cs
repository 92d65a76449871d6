namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Base class of the results of the LPR statistics reports.
    /// </summary>
    public abstract class AutoVuStatsReportResult : AutoVuReportResult
    {
    }
}
