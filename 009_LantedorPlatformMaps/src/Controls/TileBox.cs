/*
 * The tile shown in a tile bubble: it shows the current content of its state's content group, follows the group when
 * its current content changes, and has a pin and a close button. The view it belongs to is kept to adjust that view
 * when the tile opens again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Maps.Controls
{
    public class TileBox : DockPanel
    {
        private readonly TileBoxState m_state = new TileBoxState();
        private readonly ToggleButton m_pin = new ToggleButton { Content = "\u2193", Width = 20 };

        public TileBox()
        {
            var close = new Button { Content = "\u2715", Width = 20 };
            close.Click += (s, e) => Closed?.Invoke(this, EventArgs.Empty);
            var header = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            header.Children.Add(m_pin);
            header.Children.Add(close);
            SetDock(header, Dock.Top);
            Children.Add(header);
            Tile = new ContentControl { Width = 320, Height = 240 };
            Children.Add(Tile);
            m_state.ContentChanged += (s, e) => OnContentChanged();
            GotKeyboardFocus += (s, e) => m_state.IsSelected = true;
            LostKeyboardFocus += (s, e) => m_state.IsSelected = false;
        }

        /// <summary>
        /// Raised when the user closes the tile.
        /// </summary>
        public event EventHandler Closed;

        public ITileState State => m_state;

        /// <summary>
        /// The control that shows the content.
        /// </summary>
        public ContentControl Tile { get; }

        public bool IsPinned
        {
            get { return m_pin.IsChecked == true; }
            set { m_pin.IsChecked = value; }
        }

        public IMapObjectView AssociatedView { get; private set; }

        public void AssociateView(IMapObjectView view)
        {
            AssociatedView = view;
        }

        private void OnContentChanged()
        {
            ITileContentGroup group = m_state.Content;
            if (group != null)
            {
                group.CurrentChanged -= OnCurrentChanged;
                group.CurrentChanged += OnCurrentChanged;
            }
            OnCurrentChanged(group, EventArgs.Empty);
        }

        private void OnCurrentChanged(object sender, EventArgs e)
        {
            ITileContentGroup group = m_state.Content;
            Tile.Content = group == null ? null : (object)group.CurrentOverride ?? group.Current;
        }

        private sealed class TileBoxState : ITileState
        {
            private ITileContentGroup m_content;

            public event EventHandler ContentChanged;

            public event EventHandler GotoNextContentInCycle;

            public event EventHandler GotoPrevContentInCycle;

            public event EventHandler IsContentCyclingChanged;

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

            public bool IsSelected { get; set; }
        }
    }
}
