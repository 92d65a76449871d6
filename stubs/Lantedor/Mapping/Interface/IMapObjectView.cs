// Stand-in for the map engine SDK (not available here): a visual that the engine places on the map.
using System;
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public interface IMapObjectView
    {
        Guid Id { get; }

        Guid LayerId { get; }

        bool IsSelected { get; set; }

        /// <summary>
        /// True when the view shows an event (a report row) rather than an entity.
        /// </summary>
        bool IsEvent { get; }

        Coordinate Location { get; }

        /// <summary>
        /// The pixel rectangle where the engine last placed the view (Rect.Empty before it is placed).
        /// </summary>
        Rect DesiredPosition { get; }

        /// <summary>
        /// The engine that placed the view, or null before it is placed.
        /// </summary>
        IMapEngine MapEngine { get; }

        /// <summary>
        /// Places the view at the pixel of its location.
        /// </summary>
        void Reposition(IMapEngine mapEngine);
    }
}
