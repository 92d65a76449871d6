namespace Lantedor.StreamManagement.Playback.Cache
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Event Argument to indicated that a change has occurred to the source list.
    /// </summary>
    public sealed class SourceChangedEventArgs : EventArgs
    {
        #region Public Properties

        /// <summary>
        /// Returns true if sources were added to the list, false otherwise
        /// </summary>
        public bool AddedSources { get; private set; }

        /// <summary>
        /// Returns a list of removed sources.
        /// </summary>
        public List<IPlaybackSource> RemovedSources { get; private set; }

        #endregion

        /// <summary>
        /// Constructs a SourceChangedEventArgs with the relevant values
        /// </summary>
        /// <param name="addedSources">True if sources were added to the list, false otherwise</param>
        /// <param name="removedSources">List of participants removed from the list of sources</param>
        public SourceChangedEventArgs(bool addedSources, List<IPlaybackSource> removedSources)
        {
            AddedSources = addedSources;
            // The list is kept as given, not copied, so later changes by the caller are visible
            // through this property.
            RemovedSources = removedSources;
        }
    }
}
