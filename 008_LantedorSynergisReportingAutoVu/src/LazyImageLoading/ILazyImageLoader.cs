namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Loads the images of the rows a report shows, when they are shown.
    /// </summary>
    public interface ILazyImageLoader : IDisposable
    {
        /// <summary>
        /// Raised when the loader starts or stops merging images into the rows.
        /// </summary>
        event EventHandler DataIsMergingChanged;

        bool DataIsMerging { get; }

        void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField);

        void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField);

        /// <summary>
        /// Loads the images of the rows shown (from the first, in the order of the report's view).
        /// </summary>
        Task LoadRangeAsync(int firstIndex, int count);

        /// <summary>
        /// Loads again the images of the rows last shown (after a sort).
        /// </summary>
        Task ReloadCurrentRangeAsync();

        /// <summary>
        /// Drops the loads not done yet (a new run of the report).
        /// </summary>
        void ClearPendingLoads();
    }
}
