using System;
using System.Collections.Generic;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.Interfaces.Export
{
    /// <summary>
    /// Common archive source API to manage playback source from different kind of source or target (live, video file, export, etc)
    /// </summary>
    public interface IArchiveSource
    {
        /// <summary>
        /// Original owner of this archive source
        /// </summary>
        Guid ArchiveSourceOwner { get; }
        /// <summary>
        /// Gets the playback source(s) to be used in the engine to generate the streams to process.
        /// </summary>
        List<Guid> QueryableArchiveSources { get; }
        /// <summary>
        /// List of playback source selection that can be used to retrieve playback sources resulting from the translation 
        /// of virtual playback sources guid (camera guid)
        /// </summary>
        IList<PlaybackSourceSelection> PlaybackSources { get; }
    }
}
