namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;

    using Lantedor.Epsilon.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.AutoVu.Exporting;
    using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.Factories;
    using Lantedor.Threading.Tasks;

    /// <summary>
    /// Base class of any report results that support images and lazy load them.
    /// </summary>
    public abstract class AutoVuSupportImagesReportResult : AutoVuReportResult, ILazyImageLoadReportResult, ILazyImageLoadReportResultData
    {
        #region Fields

        /// <summary>
        /// The image export manager.
        /// </summary>
        protected readonly ILprImageExportManager m_imageExportManager;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether on a lazy load report, we are loading limited data (false) or full report data (true).
        /// </summary>
        public bool IsFullExport => this.Report.IsExportFullReport;

        /// <summary>
        /// Gets the image loader.
        /// </summary>
        public ILazyImageLoader ImageLoader { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoVuSupportImagesReportResult"/> class.
        /// </summary>
        /// <param name="imageLoaderFactory">The factory to instantiate the various elements related to image loaders.</param>
        protected AutoVuSupportImagesReportResult(ILprImageLoaderFactory imageLoaderFactory, IFieldCollection reportFields)
        {
            Guard.ArgumentNotNull(imageLoaderFactory, nameof(imageLoaderFactory));
            Guard.ArgumentNotNull(reportFields, nameof(reportFields));

            this.ImageLoader = imageLoaderFactory.CreateImageLoader(this, reportFields);

            this.m_imageExportManager = imageLoaderFactory.CreateExportManager(this, reportFields);

            this.ImageLoader.DataIsMergingChanged += this.OnIsMergingChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Overriding the displose to gracefully stop the lazy image loader.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ImageLoader.DataIsMergingChanged -= this.OnIsMergingChanged;
                this.ImageLoader.Dispose();
                this.m_imageExportManager.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void OnReportStarted(object sender, System.EventArgs eventArgs)
        {
            base.OnReportStarted(sender, eventArgs);

            // Stop current image loading.
            this.ImageLoader.ClearPendingLoads();
        }

        /// <inheritdoc />
        public override void ApplySorting()
        {
            base.ApplySorting();

            // Reorder the images.
            //// NOTE: For reason that are unclear (since applysorting should match) this would sometimes set the wrong images if awaited.
            TaskEx.FireAndForget(this.ImageLoader.ReloadCurrentRangeAsync());
        }

        /// <inheritdoc/>
        protected override void ConvertRowsForPrinting(IList<ReportResultBase.RowConversion> rows, ReportPrintSettings settings)
        {
            base.ConvertRowsForPrinting(rows, settings);

            TaskEx.WaitSilent(this.m_imageExportManager.SetImagesAsync(rows, settings.PrintFullImages));
        }

        #endregion

        #region ILazyImageLoadReportResult Members

        /// <summary>
        /// Gets the default view from the data.
        /// </summary>
        ICollectionView ILazyImageLoadReportResultData.DataView => this.DataView;

        #endregion
    }
}
