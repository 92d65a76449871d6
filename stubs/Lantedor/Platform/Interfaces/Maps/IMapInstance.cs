// Stand-in for the map platform's contract (not available here): a map on screen: its engine, the area it shows and the views it holds.
using System;
using Lantedor.Mapping.Interface;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapInstance
    {
        IMapEngine MapEngine { get; }

        LatLngRectangle ViewArea { get; set; }

        /// <summary>
        /// The view of the map object with this id, or null.
        /// </summary>
        IMapObjectView GetView(Guid mapObjectId);

        /// <summary>
        /// The views of the map objects shown.
        /// </summary>
        System.Collections.Generic.IList<IMapObjectView> GetViews();

        /// <summary>
        /// The map shown, or null.
        /// </summary>
        Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOMap GetMap();

        /// <summary>
        /// The ids of the layers the user shows.
        /// </summary>
        System.Collections.Generic.List<Guid> GetActiveLayers();

        /// <summary>
        /// The coordinate of a pixel of the map.
        /// </summary>
        Lantedor.Geometry.Coordinate PixelToCoordinate(System.Windows.Point pixel);
    }
}
