/*
 * An image loader that loads nothing: it ignores registrations, never raises its event, and
 * returns completed tasks, so callers can await it without special cases.
 */
namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading
{
    using System;
    using System.Threading.Tasks;
    using Lantedor.Threading.Tasks;

    /// <summary>
    /// The image loader of a report result without images: it loads nothing.
    /// </summary>
    public sealed class NullLazyImageLoader : ILazyImageLoader
    {
        /// <summary>
        /// Handlers are dropped on add, so subscribers are never called, in line with DataIsMerging
        /// always being false.
        /// </summary>
        public event EventHandler DataIsMergingChanged
        {
            add { }
            remove { }
        }

        public bool DataIsMerging => false;

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField)
        {
        }

        public void RegisterImageSet(string plateReadField, string lprImageField, string contextImageField, string tireOrOverviewImageField)
        {
        }

        /// <summary>
        /// Returns a task that is already complete for any range, including an empty one.
        /// </summary>
        public Task LoadRangeAsync(int firstIndex, int count)
        {
            return TaskEx.CompletedTask;
        }

        public Task ReloadCurrentRangeAsync()
        {
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// With no pending loads, there is nothing to clear or release.
        /// </summary>
        public void ClearPendingLoads()
        {
        }

        public void Dispose()
        {
        }
    }
}
