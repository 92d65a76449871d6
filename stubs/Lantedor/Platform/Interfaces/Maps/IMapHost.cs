// Stand-in for the map platform's contract (not available here): the control that shows one map of the directory.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapHost : IMapInstance
    {
        Guid MapId { get; set; }

        bool IsLocateMeMode { get; set; }

        /// <summary>
        /// Closes the tile bubble of a view (keeping the other bubbles open when asked).
        /// </summary>
        void HideTile(IMapObjectView view, bool shouldKeepBubblesOpen = false);

        /// <summary>
        /// Stops showing the events of a view until ShowEvents.
        /// </summary>
        void HideEvents(IMapObjectView view);

        void ShowEvents(IMapObjectView view);

        bool AreEventsHidden(IMapObjectView view);

        /// <summary>
        /// Shows the entities (a tile layout's contents, cameras, ...) in tiles, in a new task when asked.
        /// </summary>
        void DisplayEntities(System.Collections.Generic.IList<Guid> entities, bool displayInNewTask = false);

        /// <summary>
        /// Makes the view the only selected one.
        /// </summary>
        void SelectItem(Lantedor.Mapping.Interface.IMapObjectView item);

        /// <summary>
        /// True while the map shows live events and alarms.
        /// </summary>
        bool IsMonitoring { get; set; }

        IMapMonitoring Monitoring { get; }

        bool HasNotification(IMapObjectView view);

        bool HasAlarmNotification(IMapObjectView view);

        void HideNotification(IMapObjectView view);

        /// <summary>
        /// Shows a content (a button, a panel) in the notification bubble of a view, at a location of its own when given.
        /// </summary>
        void DisplayContent(IMapObjectView view, System.Windows.FrameworkElement content, Lantedor.Geometry.Coordinate? location = null, bool force = false);

        /// <summary>
        /// Closes every bubble of the map.
        /// </summary>
        void DetachAll();

        /// <summary>
        /// Finds the map that shows an entity, shows it (switching maps when asked) and zooms on the entity.
        /// </summary>
        void FindAndZoomOnEntity(Guid entityId, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields, bool changeMapAutomatically);

        bool HasTile(IMapObjectView view);

        /// <summary>
        /// Shows the name and state of an entity in the notification bubble of a view (even over other bubbles when forced).
        /// </summary>
        void DisplayNotification(IMapObjectView view, Guid id, bool force = false);

        /// <summary>
        /// Shows a content in the tile bubble of a view (even when one is open when forced).
        /// </summary>
        void DisplayTile(Lantedor.Mapping.Interface.IMapObjectView item, Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup content, bool force = false);

        /// <summary>
        /// Listens again to the events of the entities the map shows.
        /// </summary>
        void UpdateEntityMonitorFilter();

        /// <summary>
        /// Shows the event (fields) of a view in its notification bubble, or its tile when the bubble cannot show it.
        /// </summary>
        void DisplayNotificationTileContent(IMapObjectView view, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields, bool force = false);
    }
}
