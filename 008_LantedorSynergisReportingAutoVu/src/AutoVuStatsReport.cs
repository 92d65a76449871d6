namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Base class of the LPR statistics reports (counts and inventories, with footers): they print no enhanced images.
    /// </summary>
    public abstract class AutoVuStatsReport : AutoVuReport
    {
        protected override bool SupportsEnhancedImages => false;
    }
}
