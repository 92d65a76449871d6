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
using Lantedor.Platform.Maps.Designer.Adorners;
using Lantedor.Platform.Maps.Designer.Helpers;
using Lantedor.Platform.Maps.Configuration.MapCustomField;

namespace Lantedor.Platform.Maps.Items
{
    [FeatureAvailability("{93F01C68-E7A1-4D46-A945-501A00F764C2}")]
    [MapLayer("{6ED1310F-A602-4C29-92DB-34FA69FAB725}", 12330, 100000, IsAlwaysDisplayed = true)]
    public class Cluster : MapItem
    {
        /// <summary>
        /// Count buckets for the label. The constructor picks the largest bucket not above the item
        /// count: 3 items gives "3", 7 items gives "5+" and 1500 gives "1000+".
        /// </summary>
        static readonly List<int> s_ranges = new List<int>() { 2, 3, 4, 5, 10, 20, 50, 100, 500, 1000 };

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

        /// <summary>
        /// Gets the LayerId of the MapObject.
        /// </summary>
        public override Guid LayerId
        {
            // Returns the same identifier that the MapLayer attribute on this class declares.
            get { return new Guid("{6ED1310F-A602-4C29-92DB-34FA69FAB725}"); }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Cluster; }
        }

        public override bool IsSelectable
        {
            get { return false; }
        }

        public override bool UseDefaultBounds
        {
            get { return false; }
        }

        /// <summary>
        /// The size comes from MinWidth and MinHeight, which only the MOCluster constructor sets,
        /// to the cluster diameter; with the other constructors they keep their default of zero.
        /// </summary>
        public override Rect GetBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), MinWidth, MinHeight);
        }

        public override bool CanEdit
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cluster"/> class.
        /// </summary>
        public Cluster() { }

        /// <summary>
        /// Initializes the <see cref="Lantedor.Platform.Maps.Items.Cluster"/> class.
        /// </summary>
        static Cluster()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Cluster), new FrameworkPropertyMetadata(typeof(Cluster)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cluster"/> class.
        /// </summary>
        /// <param name="mapObject">The map object.</param>
        public Cluster(MapObject mapObject, bool signalReadyOnLoad = true)
            : base(mapObject, signalReadyOnLoad)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cluster"/> class.
        /// </summary>
        /// <param name="cluster">The c.</param>
        public Cluster(MOCluster cluster)
            : base(cluster)
        {
            Items = cluster.Items;
            FieldsCollection result = null;
            bool hasAlarmNotification = false;
            // Walks every item once. An item with an alarm competes on AlarmTriggerTime, while an
            // item without one competes on EventTimestamp, and only until some alarm has been
            // seen.
            foreach (var mapItem in Items)
            {
                if (mapItem.Fields != null)
                {
                    // An empty AlarmGuid marks the item's fields as a plain event rather than an
                    // alarm.
                    if (mapItem.Fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty)
                    {
                        hasAlarmNotification = true;
                        if (result == null)
                        {
                            result = mapItem.Fields;
                        }
                        else if (result.GetValueOrDefault<DateTime>("AlarmTriggerTime") < mapItem.Fields.GetValueOrDefault<DateTime>("AlarmTriggerTime"))
                        {
                            result = mapItem.Fields;
                        }
                    }
                    else
                    {
                        // Event fields ten seconds or more old are cleared on the item itself, so
                        // this constructor changes the shared items; a missing EventTimestamp
                        // reads as the default DateTime and is always cleared.
                        if (DateTime.UtcNow - mapItem.Fields.GetValueOrDefault<DateTime>("EventTimestamp") >= TimeSpan.FromSeconds(10))
                        {
                            mapItem.Fields = null;
                        }

                        if (result == null)
                        {
                            // May store null when the item's fields were just cleared, which
                            // leaves result open for the next item.
                            result = mapItem.Fields;
                        }
                        else if (mapItem.Fields != null && !hasAlarmNotification && result.GetValueOrDefault<DateTime>("EventTimestamp") < mapItem.Fields.GetValueOrDefault<DateTime>("EventTimestamp"))
                        {
                            result = mapItem.Fields;
                        }
                    }
                }
            }

            Fields = result;
            ItemsBounding = cluster.ItemsBounding;

            // Items may be a lazy sequence, so Count enumerates it.
            var nbItems = Items.Count();

            var useExactNumber = true;

            // Counts below 2, including zero, are shown as "2", because the loop breaks before
            // changing the initial bucket.
            var approximateRange = s_ranges[0];

            foreach (var range in s_ranges)
            {
                if (nbItems < range)
                    break;

                approximateRange = range;

                // Buckets from 5 upward are shown with a "+", since the real count may be higher;
                // 2, 3 and 4 are shown as exact numbers.
                if (range >= 5)
                    useExactNumber = false;
            }

            if (useExactNumber)
            {
                ApproximateCount = approximateRange.ToString();
            }
            else
            {
                ApproximateCount = $"{approximateRange}+";
            }

            MinHeight = cluster.Diameter;
            MinWidth = cluster.Diameter;
        }

        /// <summary>
        /// Hases the alarm notification.
        /// </summary>
        public bool HasAlarmNotification()
        {
            // Only the fields chosen by the constructor or by ProcessEvent matter here; without
            // fields the cluster reports no alarm.
            if (Fields == null)
            {
                return false;
            }

            return Fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty;
        }

        /// <summary>
        /// Supportses the event.
        /// </summary>
        /// <param name="fields">The fields.</param>
        public override bool SupportsEvent(FieldsCollection fields)
        {
            // Checks run in order: the base test, then whether the alarm's source or attached
            // entities relate to the event, then whether the alarm or an entity attached to it is
            // linked by an item, then whether the source entity is linked by an item.
            if (fields == null || Proxy == null)
            {
                return false;
            }

            if (base.SupportsEvent(fields))
            {
                return true;
            }

            var alarmGuid = fields.GetValueOrDefault<Guid>("AlarmGuid");
            var sourceGuid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            if (alarmGuid != Guid.Empty)
            {
                if (MapFieldsCollectionHelper.IsSourceOf(alarmGuid, fields)
                    || MapFieldsCollectionHelper.IsAttachedToAlarm(Workspace, alarmGuid, fields))
                {
                    return true;
                }
            }

            // This lookup runs even when the event carries no AlarmGuid.
            var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmGuid);
            if (alarm != null && MapHost != null)
            {
                if (ContainsEntity(alarm.AttachedEntities) || ContainsEntity(alarmGuid))
                {
                    return true;
                }
            }

            // GetEntity maps the source to the entity that items are linked to, which for a door
            // is its parent group.
            var entity = GetEntity(sourceGuid);
            if (MapHost != null && entity != null)
            {
                if (ContainsEntity(entity.EntityGuid) || ContainsEntity(entity.EntityGuid))
                {
                    // A match on the source entity alone counts only when MonitorEvents is set,
                    // whereas alarm matches count regardless.
                    return MonitorEvents;
                }
            }

            return false;
        }

        public override bool ProcessEvent(FieldsCollection fields)
        {
            bool result = base.ProcessEvent(fields);
            // When the cluster already shows fields and the event has an AlarmTriggerTime, that
            // comparison alone decides the result and overrides the base result. For example, a
            // current trigger time of T accepts an incoming T or later and rejects anything
            // earlier.
            if (Fields != null && fields.Contains("AlarmTriggerTime"))
            {
                result = Fields.GetValueOrDefault<DateTime>("AlarmTriggerTime") <= fields.GetValueOrDefault<DateTime>("AlarmTriggerTime");
            }

            if (result)
            {
                // Gives the matched items the same fields, so the items and the cluster show the
                // same state.
                var children = GetChildMapObjects(fields);
                foreach (var mapObject in children)
                {
                    mapObject.Fields = fields;
                }

                Fields = fields;
            }

            return result;
        }

        /// <summary>
        /// Clears the fields.
        /// </summary>
        /// <param name="fields">The fields.</param>
        public override void ClearFields(FieldsCollection fields)
        {
            base.ClearFields(fields);
            // The cluster's fields are dropped whatever the event was, while only the matched
            // children are cleared.
            Fields = null;

            var children = GetChildMapObjects(fields);
            foreach (var mapObject in children)
            {
                mapObject.Fields = null;
            }
        }

        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The layer's z-order from the map object is the starting point, and the highest
            // bucket is raised one step above it.
            int zIndex = m_mapObject.ZIndex;
            var button = this.GetTemplateChild("PART_Button") as Button;
            if (button != null)
            {
                // Sets the label before the base template logic runs, so the button shows the
                // bucketed count rather than the real one.
                button.Content = ApproximateCount;
            }

            // The threshold matches the top bucket, so clusters labelled "1000+" draw above the
            // other clusters.
            if (Items.Count() >= 1000)
            {
                zIndex = zIndex + 1;
            }

            Panel.SetZIndex(this, zIndex);
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Contains Entity
        /// </summary>
        private bool ContainsEntity(IList<Guid> entityIds)
        {
            // Items with no Link are skipped, and one shared identifier is enough for a match.
            return Items.Where(x => x.Link.HasValue).Select(x => x.Link.Value).Intersect(entityIds).Any();
        }

        private bool ContainsEntity(Guid entityId)
        {
            // Comparing the nullable Link with a Guid is false for items with no Link.
            return Items.Any(x => x.Link == entityId);
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOCluster();
        }

        /// <summary>
        /// Gets the child map objects.
        /// </summary>
        /// <param name="fields">The fields.</param>
        private List<IMapObject> GetChildMapObjects(FieldsCollection fields)
        {
            // Reads both identifiers up front. The alarm takes priority and the source is used
            // only when no alarm entity is found.
            var alarmId = fields.GetValueOrDefault<Guid>("AlarmGuid");
            var sourceId = fields.GetValueOrDefault<Guid>("SourceEntityGuid");

            var children = new List<IMapObject>();

            // When the alarm exists, matches are items linked to the alarm itself or to one of its
            // attached entities.
            var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmId);
            if (alarm != null)
            {
                foreach (var mapObject in Items)
                {
                    var item = mapObject.Link;
                    if ((item == alarm.EntityGuid) ||
                        (mapObject.Link.HasValue && alarm.AttachedEntities.Contains(mapObject.Link.Value)))
                    {
                        children.Add(mapObject);
                    }
                }

                // Returns here even when no item matched, so the source entity is not tried for
                // alarm events.
                return children;
            }

            var parentEntity = GetEntity(sourceId);
            if (parentEntity != null)
            {
                foreach (var mapObject in Items.Where(mapObject => mapObject.Link == parentEntity.EntityGuid))
                {
                    children.Add(mapObject);
                }
            }

            return children;
        }

        private IBOEntity GetEntity(Guid sourceId)
        {
            // A door maps to its parent from GetParentAPG, and a door without one gives null.
            // Areas, monitoring groups and inputs map to themselves, and every other type or an
            // unknown identifier gives null.
            var source = Proxy.EntityManager.GetEntity<IBOEntity>(sourceId);
            if (source != null)
            {
                switch (source.Type)
                {
                    case EntityType.Door:
                        var door = source as IBOAccessPoint;
                        if (door != null)
                        {
                            var apgId = door.GetParentAPG();
                            if (apgId != Guid.Empty)
                                return Proxy.EntityManager.GetEntity<IBOEntity>(apgId);
                        }
                        break;
                    case EntityType.Area:
                        return source;
                    case EntityType.MonitoringGroup:
                        return source;
                    case EntityType.Input:
                        return source;
                }
            }

            return null;
        }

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
