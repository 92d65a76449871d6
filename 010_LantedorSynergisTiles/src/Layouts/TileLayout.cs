/*
 * Base of the pages made of tiles. The pattern gives the place of each tile as a rectangle in
 * fractions of the page (one tile over the whole page by default), and the states give what each
 * tile shows, in the same order. The view holds one tile per place, each driven by a sequencer on
 * its state, and the tiles follow the view's size. A new content in any state goes to
 * OnStateContentChanged, which marks the page as changed. The pattern is saved with the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Layouts
{
    /// <summary>
    /// Represents a page made of tiles.
    /// </summary>
    public abstract class TileLayout : PageLayoutBase, ITileLayout
    {
        /// <summary>
        /// Represents the layout data
        /// </summary>
        [DataContract(Name = "TileLayout", Namespace = "Lantedor.Synergis.Tiles.Layouts")]
        protected class TileLayoutSerializationData : PageLayoutBaseSerializationData
        {
            /// <summary>
            /// Gets or sets the places of the tiles
            /// </summary>
            [DataMember(Name = "Pattern")]
            public List<Rect> Pattern { get; set; }
        }

        #region Fields

        private readonly ObservableCollection<TileState> m_states = new ObservableCollection<TileState>();

        private readonly List<Rect> m_pattern = new List<Rect> { new Rect(0, 0, 1, 1) };

        private readonly List<Tile> m_tiles = new List<Tile>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayout"/> class.
        /// </summary>
        protected TileLayout()
        {
            m_states.CollectionChanged += OnStatesCollectionChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the places of the tiles, in fractions of the page.
        /// </summary>
        public IList<Rect> Pattern => m_pattern;

        /// <summary>
        /// Gets the states of the tiles, in the order of the pattern.
        /// </summary>
        public IList<TileState> States => m_states;

        /// <inheritdoc />
        IList<ITileState> ITileLayout.States => m_states.Cast<ITileState>().ToList();

        /// <inheritdoc />
        public ITileState SelectedState => m_states.FirstOrDefault(state => state.IsSelected);

        #endregion

        #region Methods

        /// <summary>
        /// Called when the content of the tile state changed
        /// </summary>
        /// <param name="state">The tile state</param>
        protected virtual void OnStateContentChanged(ITileState state)
        {
            IsDirty = true;
        }

        /// <inheritdoc />
        protected override UIElement CreateView()
        {
            while (m_states.Count < m_pattern.Count)
            {
                m_states.Add(new TileState());
            }

            var panel = new Canvas();
            for (int i = 0; i < m_pattern.Count; i++)
            {
                var tile = new Tile();
                tile.Initialize(Workspace, m_states[i]);
                m_tiles.Add(tile);
                panel.Children.Add(tile);
            }

            panel.SizeChanged += (sender, e) => ArrangeTiles(e.NewSize);
            return panel;
        }

        /// <inheritdoc />
        protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            base.ApplySerializationData(data);
            var tileData = data as TileLayoutSerializationData;
            if (tileData != null && tileData.Pattern != null && tileData.Pattern.Count > 0)
            {
                m_pattern.Clear();
                m_pattern.AddRange(tileData.Pattern);
            }
        }

        /// <inheritdoc />
        protected override void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            base.FillSerializationData(data);
            var tileData = data as TileLayoutSerializationData;
            if (tileData != null)
            {
                tileData.Pattern = new List<Rect>(m_pattern);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Tile tile in m_tiles)
                {
                    tile.Dispose();
                }

                m_tiles.Clear();
                m_states.CollectionChanged -= OnStatesCollectionChanged;
                foreach (TileState state in m_states)
                {
                    state.ContentChanged -= OnTileStateContentChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void ArrangeTiles(Size size)
        {
            for (int i = 0; i < m_tiles.Count; i++)
            {
                Rect place = m_pattern[i];
                Canvas.SetLeft(m_tiles[i], place.X * size.Width);
                Canvas.SetTop(m_tiles[i], place.Y * size.Height);
                m_tiles[i].Width = place.Width * size.Width;
                m_tiles[i].Height = place.Height * size.Height;
            }
        }

        private void OnStatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TileState state in e.OldItems)
                {
                    state.ContentChanged -= OnTileStateContentChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (TileState state in e.NewItems)
                {
                    state.ContentChanged += OnTileStateContentChanged;
                }
            }
        }

        private void OnTileStateContentChanged(object sender, EventArgs e)
        {
            OnStateContentChanged((ITileState)sender);
        }

        #endregion
    }
}
