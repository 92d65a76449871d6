/*
 * Base of the single contents a tile shows. A content that is set up for a sequence without a dwell
 * time of its own is shown for DefaultDwellTime before the sequence moves on.
 */
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents one content of a tile.
    /// </summary>
    public abstract class TileContent : ITileContent
    {
        /// <summary>
        /// The time a content without a dwell time of its own stays in a sequence.
        /// </summary>
        public static readonly TimeSpan DefaultDwellTime = TimeSpan.FromSeconds(10);

        /// <inheritdoc />
        public TimeSpan DwellTime { get; set; }

        /// <inheritdoc />
        public bool IsIgnoredWhenCycling { get; set; }

        /// <inheritdoc />
        public virtual void SetupSequencing()
        {
            if (DwellTime <= TimeSpan.Zero)
            {
                DwellTime = DefaultDwellTime;
            }
        }
    }
}
