namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using System.Data;

    using Lantedor.Sentinel.Common.DataSet;

    /// <summary>
    /// Base class of the results of the LPR reports: the reads, hits and positions tables of the LPR queries get the column
    /// names of the reports, and the result is busy while its images are being merged into its rows.
    /// </summary>
    public abstract class AutoVuReportResult : AutoVuExportableReportResult
    {
        /// <summary>
        /// Renames the columns of the LPR tables (reads, hits, positions) to the names the reports show.
        /// </summary>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            switch (dataTable)
            {
                case AutoVuDataSet.ReadsDataTable reads:
                    AutoVuReportHelper.RenameColumn(reads, dataColumn);
                    break;
                case AutoVuDataSet.HitsDataTable hits:
                    AutoVuReportHelper.RenameColumn(hits, dataColumn);
                    break;
                case AutoVuDataSet.PatrollerPositionsDataTable positions:
                    AutoVuReportHelper.RenameColumn(positions, dataColumn);
                    break;
                default:
                    base.RenameColumn(dataTable, dataColumn);
                    break;
            }
        }

        /// <summary>
        /// Called when the image loader starts or stops merging images into the rows.
        /// </summary>
        protected void OnIsMergingChanged(object sender, EventArgs e)
        {
            var loader = sender as ILazyImageLoader;
            if (loader != null)
            {
                IsProcessingData = loader.DataIsMerging;
            }
        }
    }
}
