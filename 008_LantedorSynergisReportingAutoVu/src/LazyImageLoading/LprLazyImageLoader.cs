/*
 * Loads the images of a window of the report's rows and writes them into those rows.
 * LoadRangeAsync records the window, takes those rows from the data view, asks the set manager for
 * the reads whose image columns are shown, fetches their images from the image service, and has
 * the set manager set them into the rows. A generation counter guards the awaited fetch:
 * ClearPendingLoads and Dispose increment it, so a fetch begun earlier sets nothing when it
 * returns. DataIsMerging is true only while images are being set.
 */
namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Lantedor.LicensePlateManagement.Common.Images;
    using Lantedor.LicensePlateManagement.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.AutoVu;
    using Lantedor.Synergis.Common.Interfaces.Reporting;

    /// <summary>
    /// Loads, through the LPR image service, the thumbnails of the reads of the rows shown whose image columns are shown,
    /// and merges them into the rows. A new run drops the loads not done yet.
    /// </summary>
    public sealed class LprLazyImageLoader : ILazyImageLoader
    {
        readonly ILazyImageLoadReportResultData m_reportContext;
        readonly IAutoVuImageService m_imageService;
        readonly ILprImageSetManager m_setManager;
        /// <summary>
        /// Load count: a load copies it before awaiting and discards its images if it changed
        /// meanwhile.
        /// </summary>
        int m_generation;
        /// <summary>
        /// The last window asked for, kept so ReloadCurrentRangeAsync can repeat it.
        /// </summary>
        int m_firstIndex;
        int m_count;
        bool m_dataIsMerging;

        public LprLazyImageLoader(ILazyImageLoadReportResultData reportContext, IFieldCollection reportFields, IAutoVuImageService imageService, ILprImageSetManager setManager)
        {
            Guard.ArgumentNotNull(reportContext, nameof(reportContext));
            Guard.ArgumentNotNull(reportFields, nameof(reportFields));
            Guard.ArgumentNotNull(setManager, nameof(setManager));

            m_reportContext = reportContext;
            // The image service is not checked for null; a null service makes every load return at
            // once. reportFields is checked but not kept.
            m_imageService = imageService;
            m_setManager = setManager;
        }

        public event EventHandler DataIsMergingChanged;

        public bool DataIsMerging
        {
            get { return m_dataIsMerging; }
            private set
            {
                // Raises the event only when the value actually changes.
                if (m_dataIsMerging != value)
                {
                    m_dataIsMerging = value;
                    DataIsMergingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField)
        {
            m_setManager.RegisterImageSet(plateReadField, lprImageField, contextImageField);
        }

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField)
        {
            m_setManager.RegisterImageSet(plateReadField, lprImageField, contextImageField, tireOrOverviewImageField);
        }

        public async Task LoadRangeAsync(int firstIndex, int count)
        {
            // The window is stored even when the load returns early, so a later reload still
            // covers it.
            m_firstIndex = firstIndex;
            m_count = count;
            // Copied before the await, so the check after it sees whether a new run started during
            // the fetch.
            int generation = m_generation;
            if (m_imageService == null || !m_setManager.HasVisibleFields || count <= 0)
            {
                return;
            }

            // For example, firstIndex 20 and count 10 take the view's items 20 to 29 in its
            // current sort; items that are neither a DataRowView nor a DataRow are dropped.
            List<DataRow> rows = m_reportContext.DataView.Cast<object>().Skip(firstIndex).Take(count)
                .Select(item => (item as DataRowView)?.Row ?? item as DataRow).Where(row => row != null).ToList();
            List<PlateReadInfo> reads = rows.SelectMany(row => m_setManager.ExtractPlateReadInfo(row)).ToList();
            if (reads.Count == 0)
            {
                return;
            }

            // With ConfigureAwait(false), the merge that follows may run on a thread other than
            // the caller's.
            ICollection<LprImageData> images = await m_imageService.GetImagesAsync(reads, false).ConfigureAwait(false);
            // A fetch that a ClearPendingLoads call overtook, or a null result, is discarded
            // without touching the rows.
            if (generation != m_generation || images == null)
            {
                return;
            }

            try
            {
                // The finally block turns the flag off even when SetImages throws.
                DataIsMerging = true;
                m_setManager.SetImages(rows, images);
            }
            finally
            {
                DataIsMerging = false;
            }
        }

        public Task ReloadCurrentRangeAsync()
        {
            // Repeats the stored window, which, after a sort, covers other rows at the same
            // indexes.
            return LoadRangeAsync(m_firstIndex, m_count);
        }

        public void ClearPendingLoads()
        {
            // Incremented atomically, since pending loads read it after their await, possibly on
            // another thread.
            Interlocked.Increment(ref m_generation);
        }

        public void Dispose()
        {
            ClearPendingLoads();
        }
    }
}
