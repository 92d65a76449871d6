namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System.Data;

    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;

    /// <summary>
    /// The rows of the reads report: each read gets its PlateRead object, and the columns of its camera, hit flag, rule
    /// and address; its images are loaded when shown.
    /// </summary>
    public class LprReadsReportResult : AutoVuSupportImagesReportResult
    {
        /// <summary>
        /// A result whose images are not loaded.
        /// </summary>
        public LprReadsReportResult()
            : base(new NullLprImageLoaderFactory(), new FieldCollection())
        {
        }

        public LprReadsReportResult(ILprImageLoaderFactory imageLoaderFactory, IFieldCollection reportFields)
            : base(imageLoaderFactory, reportFields)
        {
            ImageLoader.RegisterImageSet("PlateRead1", "LprPlateImage", "LprContextImage", "LprTireImage");
            m_imageExportManager.RegisterImageSet("PlateRead1", "LprPlateImage", "LprContextImage", "LprTireImage");
        }

        /// <summary>
        /// Completes the images of the reads with their thumbnails and adds their PlateRead objects.
        /// </summary>
        public override bool MergeResult(DataTable dt)
        {
            var readsTable = dt as AutoVuDataSet.ReadsDataTable;
            if (readsTable != null)
            {
                AutoVuReportHelper.SynchronizeImagesRows(dt, readsTable.LprImageColumn, readsTable.LprThumbnailImageColumn);
                AutoVuReportHelper.SynchronizeImagesRows(dt, readsTable.ContextImageColumn, readsTable.ContextThumbnailImageColumn);
                AutoVuReportHelper.SynchronizeImagesRows(dt, readsTable.OverviewOrTireImageColumn, readsTable.OverviewOrTireThumbnailImageColumn);
                AutoVuReportHelper.AppendCustomColumns(readsTable);
            }

            return base.MergeResult(dt);
        }

        /// <summary>
        /// Adds the camera, hit, rule and address columns of the reads.
        /// </summary>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            var result = base.MergeAssociatedColumns(dataTable, dataColumn);
            result |= AutoVuReportHelper.MergeCameraDeviceId(Proxy, dataTable, dataColumn);
            result |= AutoVuReportHelper.MergeHit(Proxy, dataTable, dataColumn);
            result |= AutoVuReportHelper.MergeLprRule(Proxy, dataTable, dataColumn);
            result |= AutoVuReportHelper.MergeLprAddress(Proxy, dataTable, dataColumn);
            return result;
        }
    }
}
