/*
 * Context of a contextual menu opened on a map: the element clicked, the map, the clicked position
 * and the visible area, the selected entities, whether the map is being edited, and the mapping
 * engine that draws it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;

namespace Lantedor.Platform.Maps.ContextualActions
{
    public sealed class MapContextualActionContext : IMapContextualActionContext
    {
        public MapContextualActionContext(UIElement target, Guid mapId, Coordinate location, LatLngRectangle viewArea, IList<Guid> selectedEntities, bool editMode = false, Guid systemIdentity = default(Guid))
        {
            Target = target;
            MapId = mapId;
            Location = location;
            ViewArea = viewArea;
            SelectedEntities = selectedEntities ?? new List<Guid>();
            EditMode = editMode;
            SystemIdentity = systemIdentity;
        }

        public Guid Id => ContextualActionContextGuids.Map;

        public UIElement Target { get; }

        public Guid MapId { get; }

        public Coordinate Location { get; }

        public LatLngRectangle ViewArea { get; }

        public IList<Guid> SelectedEntities { get; }

        public bool EditMode { get; }

        /// <summary>
        /// The identifier of the mapping engine that draws the map.
        /// </summary>
        public Guid SystemIdentity { get; }
    }
}
