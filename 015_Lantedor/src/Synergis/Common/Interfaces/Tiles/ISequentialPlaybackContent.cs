using System;
using System.Collections.Generic;

using Lantedor.Synergis.Common.Interfaces.Incident;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// Plays a series of sequences one after another. CurrentSequence is the position that
    /// LoadSequence and EndSeek use.
    /// </summary>
    public interface ISequentialPlaybackContent : ITileContent
    {
        /// <summary>
        /// Gets the parent content.
        /// </summary>        
        ITileContentGroup ParentContent
        {
            // The group that holds this content.
            get;
            set;
        }

        /// <summary>
        /// Gets the current sequence.
        /// </summary>        
        int CurrentSequence
        {
            // Moves only through NextSequence, PreviousSequence, LoadSequence, EndSeek or
            // RestartSequences.
            get;
        }

        /// <summary>
        /// Gets the video time.
        /// </summary>        
        DateTime VideoTime
        {
            // VideoTimeChanged is raised when this value changes.
            get;
        }

        /// <summary>
        /// Gets all data attached during playback.
        /// </summary>
        List<IncidentDataEntry> AttachedData
        {
            // The data attached while playback ran.
            get;
        }

        /// <summary>
        /// Gets the end reached.
        /// </summary>        
        bool EndReached
        {
            // Becomes true once playback has run past the last sequence.
            get;
        }

        /// <summary>
        /// Event invoked when the video time changes.
        /// </summary>
        event EventHandler VideoTimeChanged;

        /// <summary>
        /// Goes to next sequence.
        /// </summary>        
        void NextSequence();

        /// <summary>
        /// Goes to the previous sequence.
        /// </summary>        
        void PreviousSequence();

        /// <summary>
        /// Starts seeking.
        /// </summary>
        void BeginSeek();

        /// <summary>
        /// Ends seeking at a certain sequence position and time.
        /// </summary>
        void EndSeek(int position, DateTime seekTime);

        /// <summary>
        /// Loads a sequence at a certain position.
        /// </summary>
        void LoadSequence(int position);

        /// <summary>
        /// Restart the sequences from their original start DateTime
        /// </summary>
        void RestartSequences();

    }
}
