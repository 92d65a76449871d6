/*
 * The tile bubbles of a map that were open when the map was left (or their views clustered), kept to open them again
 * where they were when the map is shown again.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Platform.Maps.Controls
{
    public class BubbleKeeper
    {
        public BubbleKeeper(Guid mapId)
        {
            MapId = mapId;
        }

        public Guid MapId { get; }

        public Dictionary<IMapObjectView, MapBubbleControl> PreviousBubbles { get; } = new Dictionary<IMapObjectView, MapBubbleControl>();
    }
}
