/*
 * Holds what one tile of a layout shows: its content group, whether that group cycles, and whether
 * the tile is the selected one. Setting a different content or cycling flag raises the matching
 * event, which the tile's sequencer and the layout follow.
 */
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Represents the state of a tile.
    /// </summary>
    public class TileState : ITileState
    {
        #region Fields

        private ITileContentGroup m_content;

        private bool m_isContentCycling;

        #endregion

        #region Events

        /// <inheritdoc />
        public event EventHandler ContentChanged;

        /// <inheritdoc />
        public event EventHandler GotoNextContentInCycle;

        /// <inheritdoc />
        public event EventHandler GotoPrevContentInCycle;

        /// <inheritdoc />
        public event EventHandler IsContentCyclingChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the content group shown by the tile.
        /// </summary>
        public ITileContentGroup Content
        {
            get { return m_content; }
            set
            {
                if (m_content != value)
                {
                    m_content = value;
                    ContentChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the content group cycles through its contents.
        /// </summary>
        public bool IsContentCycling
        {
            get { return m_isContentCycling; }
            set
            {
                if (m_isContentCycling != value)
                {
                    m_isContentCycling = value;
                    IsContentCyclingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the tile is the selected one of its layout.
        /// </summary>
        public bool IsSelected { get; set; }

        #endregion
    }
}
