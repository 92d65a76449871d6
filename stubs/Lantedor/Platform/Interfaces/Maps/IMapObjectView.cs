// Stand-in for the map platform's contract (not available here): the view of a map object on a map.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectView : Lantedor.Mapping.Interface.IMapObjectView
    {
        /// <summary>
        /// The id of the map object shown.
        /// </summary>
        Guid UniqueId { get; }

        IMapObject MapObject { get; }

        /// <summary>
        /// True while the view is replaced by the marker of its cluster.
        /// </summary>
        bool IsClustered { get; set; }

        /// <summary>
        /// True when the map object lies in the area the map shows.
        /// </summary>
        bool InViewArea { get; }

        Visibility Visibility { get; set; }

        double ActualWidth { get; }

        double ActualHeight { get; }

        /// <summary>
        /// Shows or hides the view from its state (clustered, out of the view area, ...).
        /// </summary>
        void ApplyVisibility();

        /// <summary>
        /// True when a change of an entity concerns the view.
        /// </summary>
        bool IsUpdateRequired(EventUpdateData updateData);

        IEnumerable<PrefetchQueryData> Prefetch();

        IEnumerable<PrefetchQueryData> PrefetchExtended(IDatastoreProxy proxy);

        /// <summary>
        /// Joins the view to the workspace and the map it is shown on.
        /// </summary>
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IMapInstance mapInstance);

        /// <summary>
        /// Shows a change of an entity that concerns the view.
        /// </summary>
        void Update(EventUpdateData updateData);

        /// <summary>
        /// Refreshes what changed in the map object.
        /// </summary>
        void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate);

        /// <summary>
        /// Closes the notification bubble of the view.
        /// </summary>
        void HideNotification();

        /// <summary>
        /// Forgets the events the view shows.
        /// </summary>
        void HideAllNotification();
    }
}
