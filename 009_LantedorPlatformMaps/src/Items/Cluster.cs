/*
 * Represents a group of nearby map objects as one marker, built from an MOCluster that supplies
 * the items, their geographic bounds and the marker diameter. The constructor picks the Fields the
 * marker shows, preferring the alarm with the latest trigger time and otherwise the newest recent
 * event, and turns the item count into a bucketed label. At runtime SupportsEvent decides whether
 * an incoming event concerns any item, matched through each item's Link. ProcessEvent adopts the
 * event's fields unless they are older than the current alarm, and ClearFields resets them. Both
 * push the change down to the child objects that GetChildMapObjects matches.
 */
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    public partial class Cluster
    {
        /// <summary>
        /// Fraction of the items' extent added on each side when zooming, so the new view spans 1.4
        /// times the items' width and height.
        /// </summary>
        private const float ZoomMargin = 0.2f;

        /// <summary>
        /// Gets the items bounding.
        /// </summary>
        public LatLngRectangle ItemsBounding { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether monitor events.
        /// </summary>
        public bool MonitorEvents { get; set; }

        /// <summary>
        /// Gets or sets the fields.
        /// </summary>
        public FieldsCollection Fields { get; set; }

        /// <summary>
        /// Gets the approximate count.
        /// </summary>
        public string ApproximateCount { get; private set; }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public IEnumerable<IMapObject> Items { get; private set; }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (MapInstance != null)
            {
                // Margins are proportional to the signed extent, so the rectangle widens on both
                // sides whichever corner holds the larger value. For example, latitudes 10 to 20
                // give a margin of 2 and a view from 8 to 22.
                var lonMargin = (ItemsBounding.BottomRight.Longitude - ItemsBounding.TopLeft.Longitude) * ZoomMargin;
                var latMargin = (ItemsBounding.BottomRight.Latitude - ItemsBounding.TopLeft.Latitude) * ZoomMargin;

                var topLat = ItemsBounding.TopLeft.Latitude - latMargin;
                var bottomLat = ItemsBounding.BottomRight.Latitude + latMargin;
                var topLon = ItemsBounding.TopLeft.Longitude - lonMargin;
                var bottomLon = ItemsBounding.BottomRight.Longitude + lonMargin;

                MapInstance.ViewArea = new LatLngRectangle(topLat, topLon, bottomLat, bottomLon);
            }
            // The press is always marked handled, even without a map instance, so a click on a
            // cluster never reaches the base selection handling.
            e.Handled = true;
        }
    }
}
