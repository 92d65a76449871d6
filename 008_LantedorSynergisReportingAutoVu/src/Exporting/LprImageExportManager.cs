namespace Lantedor.Synergis.Reporting.AutoVu.Exporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Lantedor.LicensePlateManagement.Common.Images;
    using Lantedor.LicensePlateManagement.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.AutoVu;
    using Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading;

    /// <summary>
    /// Fetches, through the LPR image service, the images of the reads of the rows a report exports and sets them as the
    /// printed values of their image columns. The errors of an export are told to the user when it ends.
    /// </summary>
    public sealed class LprImageExportManager : ILprImageExportManager
    {
        readonly IExportableReportResult m_reportContext;
        readonly ILprImageSetManager m_setManager;
        readonly IAutoVuImageService m_imageService;
        readonly IExportErrorTracker m_errorTracker;

        public LprImageExportManager(IExportableReportResult reportContext, ILprImageSetManager setManager, IAutoVuImageService imageService, IExportErrorTracker errorTracker)
        {
            Guard.ArgumentNotNull(reportContext, nameof(reportContext));
            Guard.ArgumentNotNull(setManager, nameof(setManager));
            Guard.ArgumentNotNull(errorTracker, nameof(errorTracker));

            m_reportContext = reportContext;
            m_setManager = setManager;
            m_imageService = imageService;
            m_errorTracker = errorTracker;
            m_reportContext.ExportStarted += OnExportStarted;
            m_reportContext.ExportCompleted += OnExportCompleted;
        }

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField)
        {
            m_setManager.RegisterImageSet(plateReadField, lprImageField, contextImageField);
        }

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField)
        {
            m_setManager.RegisterImageSet(plateReadField, lprImageField, contextImageField, tireOrOverviewImageField);
        }

        public async Task SetImagesAsync(IList<ReportResultBase.RowConversion> rows, bool fullImages)
        {
            if (m_imageService == null || rows == null || rows.Count == 0 || !m_setManager.HasVisibleFields)
            {
                return;
            }

            try
            {
                var reads = rows.SelectMany(row => m_setManager.VisibleImageFieldSets.Select(set => set.GetPlateReadInfo(row.Row))).Where(read => read != null).ToList();
                if (reads.Count == 0)
                {
                    return;
                }

                ICollection<LprImageData> images = await m_imageService.GetImagesAsync(reads, fullImages).ConfigureAwait(false);
                Dictionary<LprImageDataKey, LprImageData> byKey = (images ?? new List<LprImageData>()).ToDictionary(image => image.ImageKey);
                foreach (ReportResultBase.RowConversion row in rows)
                {
                    foreach (ILprImageFieldSet set in m_setManager.VisibleImageFieldSets)
                    {
                        LprImageDataKey key = set.GetImageKey(row.Row);
                        if (key != null && byKey.TryGetValue(key, out LprImageData image))
                        {
                            set.SetImages(row, image);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_errorTracker.AddError(ex);
            }
        }

        void OnExportStarted(object sender, EventArgs e)
        {
            m_errorTracker.Reset();
        }

        void OnExportCompleted(object sender, EventArgs e)
        {
            m_errorTracker.ReportErrors();
        }

        public void Dispose()
        {
            m_reportContext.ExportStarted -= OnExportStarted;
            m_reportContext.ExportCompleted -= OnExportCompleted;
        }
    }
}
