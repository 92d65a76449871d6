/*
 * A tile of a layout. Initialize gives it a sequencer bound to its tile state, and the sequencer
 * hands it each content group to show through ApplyContent. While DiscardEvents is set, a new
 * content of the state is not applied and the tile keeps what it shows. Dispose detaches the
 * sequencer from its timers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Represents a tile that shows a content group.
    /// </summary>
    public class Tile : ContentControl, IDisposable
    {
        /// <summary>
        /// Identifies the <see cref="DiscardEvents"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DiscardEventsProperty =
            DependencyProperty.Register("DiscardEvents", typeof(bool), typeof(Tile), new PropertyMetadata(false));

        private TileSequencer m_sequencer;

        /// <summary>
        /// Gets or sets whether the tile ignores new contents of its state.
        /// </summary>
        public bool DiscardEvents
        {
            get { return (bool)GetValue(DiscardEventsProperty); }
            set { SetValue(DiscardEventsProperty, value); }
        }

        /// <summary>
        /// Binds the tile to its state through a new sequencer.
        /// </summary>
        public void Initialize(IWorkspace workspace, TileState state)
        {
            m_sequencer = new TileSequencer();
            m_sequencer.Initialize(workspace, this);
            m_sequencer.State = state;
        }

        /// <summary>
        /// Shows a content group.
        /// </summary>
        public void ApplyContent(ITileContentGroup content)
        {
            Content = content;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (m_sequencer != null)
            {
                m_sequencer.Dispose();
                m_sequencer = null;
            }
        }
    }
}
