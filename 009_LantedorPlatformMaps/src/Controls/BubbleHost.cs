/*
 * Base of the bubbles of the map host: a bubble control shown in the host's bubble canvas beside a view. The bubble
 * stands above and to the right of the pixel of its view's location (or of the coordinate it was moved to), and
 * moves with the map.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Platform.Maps.Controls
{
    public abstract class BubbleHost
    {
        private const double Gap = 8;

        protected BubbleHost(Canvas container)
        {
            Container = container;
            Bubble = new MapBubbleControl();
            Bubble.SizeChanged += (s, e) => UpdatePosition();
        }

        public MapBubbleControl Bubble { get; }

        public Canvas Container { get; }

        public IMapObjectView View { get; private set; }

        public MapHost Host { get; private set; }

        public bool IsMouseOver => Bubble.IsMouseOver;

        /// <summary>
        /// Shows the bubble beside the view.
        /// </summary>
        protected void Show(IMapObjectView view, MapHost host, object content)
        {
            View = view;
            Host = host;
            Bubble.Content = content;
            if (!Container.Children.Contains(Bubble))
            {
                Container.Children.Add(Bubble);
            }
            UpdatePosition();
        }

        public virtual void Detach()
        {
            Container.Children.Remove(Bubble);
            Bubble.Content = null;
            View = null;
        }

        /// <summary>
        /// Places the bubble beside its view, or where the user moved it; hidden while its place is not on the map.
        /// </summary>
        public void UpdatePosition()
        {
            var engine = Host?.MapEngine;
            if (View == null || engine == null)
            {
                return;
            }
            Coordinate anchor = Bubble.IsMoved && !Bubble.MovedCoordinateLocation.IsEmpty ? Bubble.MovedCoordinateLocation : View.Location;
            Point? pixel = engine.CoordinateToPixel(anchor);
            if (!pixel.HasValue)
            {
                Bubble.Visibility = Visibility.Collapsed;
                return;
            }
            Point offset = Bubble.IsMoved && Bubble.MovedCoordinateLocation.IsEmpty ? Bubble.MovedOffset : new Point();
            Bubble.Visibility = Visibility.Visible;
            Canvas.SetLeft(Bubble, pixel.Value.X + Gap + offset.X);
            Canvas.SetTop(Bubble, pixel.Value.Y - Bubble.ActualHeight - Gap + offset.Y);
        }
    }
}
