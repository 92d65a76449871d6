namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System.ComponentModel;

    /// <summary>
    /// The rows of a report result as shown, whose images a lazy image loader loads.
    /// </summary>
    public interface ILazyImageLoadReportResultData
    {
        ICollectionView DataView { get; }

        /// <summary>
        /// Whether the report is exported whole (else only the rows shown).
        /// </summary>
        bool IsFullExport { get; }
    }
}
