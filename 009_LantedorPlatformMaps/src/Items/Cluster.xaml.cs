/*
 * Draws a clustered map marker for a group of map objects, showing a rounded count and taking its
 * look from one chosen member's fields. The MOCluster constructor picks those fields, preferring
 * alarm fields by priority and trigger time and otherwise the newest recent event. It also
 * computes the count label, which OnApplyTemplate later writes into the template. At runtime,
 * SupportsEvent decides whether an incoming fields collection concerns a member. ProcessEvent then
 * keeps it when it outranks the current alarm, copies it to the matching members that have a view,
 * and recolors the marker.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Platform.Maps.Common;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    [MapLayerAttribute(ClusterLayerId, 12330, 100000, IsAlwaysDisplayed = true)]
    [FeatureAvailability(new string[] { "{93F01C68-E7A1-4D46-A945-501A00F764C2}" })]
    public partial class Cluster : MapItem, IAlarmSupport
    {
        #region Dependency properties

        // Its change callback only reacts to Acknowledged, which resets the brush to blue. Other
        // states keep whatever color Initialize or ProcessEvent last set.
        public static readonly DependencyProperty AlarmStateProperty =
            DependencyProperty.Register("AlarmState", typeof(AlarmState), typeof(Cluster), new PropertyMetadata(AlarmState.NoAlarm, OnPropertyAlarmStateChanged));

        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(SolidColorBrush), typeof(Cluster), new PropertyMetadata(new SolidColorBrush(Colors.DodgerBlue)));

        #endregion

        #region Constants

        private const string ClusterLayerId = "{6ED1310F-A602-4C29-92DB-34FA69FAB725}";

        // Thresholds for the count label: the label shows the largest threshold not above the item
        // count. Thresholds below 5 are shown exactly, and 5 and above get a "+" suffix.
        private static readonly List<int> s_ranges = new List<int> { 2, 3, 4, 5, 10, 20, 50, 100, 500, 1000 };

        static Cluster()
        {
            // Ties the control to the implicit style keyed on Cluster, so the template that holds
            // the count text block is found.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Cluster), new FrameworkPropertyMetadata(typeof(Cluster)));
        }

        #endregion

        #region Constructor

        public Cluster()
        {
            
        }

        public Cluster(MapObjects.MapObject mapObject, bool signalReadyOnLoad=true) : base(mapObject, signalReadyOnLoad)
        {
            
        }

        // Builds the marker from a computed cluster: it chooses the representative fields, derives
        // the alarm state, and sets the count label and the minimum size from the cluster
        // diameter.
        public Cluster(MOCluster cluster) : base(cluster, signalReadyOnLoad:true)
        {   
            Items = cluster.Items;
            FieldsCollection bestFields = null;
            bool containsAlarm = false;

            foreach (var item in Items)
            {
                if (item.Fields == null)
                {
                    continue;
                }
                // A non-empty alarm id marks an alarm item. Among alarms, a lower AlarmPriority
                // number replaces the current pick, and a tie goes to the later AlarmTriggerTime.
                // For example, priority 1 beats priority 3.
                if (item.Fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty)
                {
                    containsAlarm = true;
                    if (bestFields == null || bestFields.GetValueOrDefault<Guid>("AlarmGuid") == Guid.Empty)
                    {
                        bestFields = item.Fields;
                    }
                    else
                    {
                        DateTime triggerTime = bestFields.GetValueOrDefault<DateTime>("AlarmTriggerTime");
                        int priority = bestFields.GetValueOrDefault<Int32>("AlarmPriority");
                        if (priority > item.Fields.GetValueOrDefault<Int32>("AlarmPriority"))
                        {
                            bestFields = item.Fields;
                        }
                        else if (priority == item.Fields.GetValueOrDefault<Int32>("AlarmPriority") && triggerTime < item.Fields.GetValueOrDefault<DateTime>("AlarmTriggerTime"))
                        {
                            bestFields = item.Fields;
                        }
                    }
                }
                else
                {
                    // Items whose EventTimestamp is 10 seconds old or more have their fields
                    // cleared on the item itself. An item with no timestamp reads the default
                    // DateTime and is always cleared, so stale events never colour the cluster.
                    if (DateTime.UtcNow - item.Fields.GetValueOrDefault<DateTime>("EventTimestamp") >= TimeSpan.FromSeconds(10))
                    {
                        item.Fields = null;
                    }
                    
                    if (bestFields == null)
                    {
                        bestFields = item.Fields;
                    }
                    else if (item.Fields != null)
                    {
                        //  Only fetch the most recent event 
                        if (!containsAlarm)
                        {
                            if (bestFields.GetValueOrDefault<DateTime>("EventTimestamp") < item.Fields.GetValueOrDefault<DateTime>("EventTimestamp"))
                            {
                                bestFields = item.Fields;
                            }
                        }
                    }
                }
            }
            // Fields stays null when every item was skipped or stale. AlarmState then keeps its
            // NoAlarm default.
            Fields = bestFields;
            if (Fields != null)
            {
                AlarmState = Fields.GetValueOrDefault<AlarmState>("AlarmState");
            }
            
            ItemsBounding = cluster.ItemsBounding;
            // Example: 7 items pass thresholds 2, 3, 4 and 5 and stop at 10, giving "5+". 3 items
            // give "3", and 1200 items give "1000+".
            int childCount = Items.Count();
            bool approximate = true;
            int count = s_ranges[0];
            foreach (var range in s_ranges)
            {
                if (childCount < range)
                {
                    break;
                }
                else
                {
                    count = range;
                    if (range >= 5)
                    {
                        approximate = false;
                    }
                }
            }
            if (approximate)
            {
                ApproximateCount = count.ToString();
            }
            else
            {
                ApproximateCount = String.Format("{0}+", count);
            }

            // Both minimums use the diameter, so the marker is at least a circle of that size.
            // GetBounds reports the same size.
            this.MinHeight = cluster.Diameter;
            this.MinWidth = cluster.Diameter;
        }

        #endregion

        #region Properties

        public AlarmState AlarmState
        {
            get { return (AlarmState) GetValue(AlarmStateProperty); }
            set { SetValue(AlarmStateProperty, value); }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return (SolidColorBrush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        protected override bool EnableMouseInputs => true;

        public override Guid LayerId => new Guid(ClusterLayerId);
        public override Guid Type => EntityTypeId.Cluster;

        /// <summary>
        /// Should never mark the object as selectable. Clusters does not act like normal map items.
        /// </summary>
        public override bool IsSelectable => false;

        public override bool UseDefaultBounds
        {
            get { return false; }
        }

        // Uses the canvas position and the minimum size rather than the default bounds, because
        // UseDefaultBounds is false.
        public override Rect GetBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), MinWidth, MinHeight);
        }

        public override bool CanEdit { get { return false; } }

        #endregion

        #region Methods

        // Zooms the map to the members' bounding area, padded on each side by 20% of its span.
        // Example: latitudes 46 to 45 give a span of -1 and a pad of -0.2, so the view runs from
        // 46.2 to 44.8. Returns false when no map instance is attached.
        protected override bool HandleSingleClick()
        {
            base.HandleSingleClick();

            if (MapInstance != null)
            {
                double diffLongitude = (ItemsBounding.BottomRight.Longitude - ItemsBounding.TopLeft.Longitude) * ZoomMargin;
                double diffLatitude = (ItemsBounding.BottomRight.Latitude - ItemsBounding.TopLeft.Latitude) * ZoomMargin;
                
                double diffLatTop = ItemsBounding.TopLeft.Latitude - diffLatitude;
                double diffLatBottom = ItemsBounding.BottomRight.Latitude + diffLatitude;
                double diffLongLeft = ItemsBounding.TopLeft.Longitude - diffLongitude;
                double diffLongRight = ItemsBounding.BottomRight.Longitude + diffLongitude; 

                MapInstance.ViewArea = new LatLngRectangle(diffLatTop, diffLongLeft, diffLatBottom, diffLongRight);
                return true;
            }
            return false;
        }

        private void OnAlarmStateChanged()
        {
            //Update Brush
            if (AlarmState == AlarmState.Acknowledged)
            {
                BackgroundColor = new SolidColorBrush(Colors.DodgerBlue);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A left-button drag over the cluster is marked handled before the base runs, so later
            // routed handlers that skip handled events do not see it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
            base.OnMouseMove(e);
        }
        #endregion

        #region Callbacks

        // Static dependency-property callback that forwards to the instance. Senders that are not
        // a Cluster are ignored.
        private static void OnPropertyAlarmStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Cluster)?.OnAlarmStateChanged();
        }

        #endregion

        #region IAlarmSupport

        // Reports an alarm only when the chosen fields carry a non-empty alarm id. Fields with no
        // alarm, or no fields at all, give false.
        public bool HasAlarmNotification()
        {
            if (Fields == null)
                return false;

            return Fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty;
        }
        
        // Resets both the color and the state. The state change also fires the callback, which
        // leaves the blue brush as is.
        public void DeactivateAlarm()
        {
            BackgroundColor = new SolidColorBrush(Colors.DodgerBlue);
            AlarmState = AlarmState.NoAlarm;
        }

        #endregion

        #region ISupportsEvent Members

        public override void Initialize(IWorkspace workspace, Platform.Interfaces.Maps.IMapInstance mapInstance)
        {
            // After the base setup, the marker is colored with the alarm color of the chosen
            // fields' alarm entity. When the lookup finds no alarm, the default brush stays.
            base.Initialize(workspace, mapInstance);
            if (workspace != null && Fields != null)
            {
                IBOAlarm entity = workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(Fields.GetValueOrDefault<Guid>("AlarmGuid"));
                if (entity != null)
                {
                    BackgroundColor = new SolidColorBrush(entity.AlarmColor);
                }
            }
        }

        // Accepts the fields when the base accepts them. Otherwise it accepts them when their
        // alarm exists and its source, its attached entities, the alarm itself or its source
        // entity match a member. As a last resort, it accepts them when the source entity's parent
        // matches a member, and then the result follows MonitorEvents. A match through the alarm
        // also sets AlarmState.
        public override bool SupportsEvent(FieldsCollection fields)
        {
            if (fields != null && base.Proxy != null && MapHost != null)
            {
                if (base.SupportsEvent(fields))
                {
                    return true;
                }
                Guid alarmGuid = fields.GetValueOrDefault<Guid>("AlarmGuid");
                Guid sourceGuid = fields.GetValueOrDefault<Guid>("AlarmSourceGuid");

                IBOAlarm alarm = base.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmGuid);
                if (alarm != null)
                {
                    if (MapFieldsCollectionHelper.IsSourceOf(alarmGuid, fields) || MapFieldsCollectionHelper.IsAttachedToAlarm(Workspace, alarmGuid, fields) || ContainsEntity(alarm.AttachedEntities) || ContainsEntity(alarmGuid)
                        || (sourceGuid != Guid.Empty && ContainsEntity(sourceGuid)))
                    {
                        AlarmState = fields.GetValueOrDefault<AlarmState>("AlarmState");
                        return true;
                    }
                }

                // GetEntity maps the source to the entity whose status the members show. For
                // example, an access point maps to its parent area.
                Guid parentId = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
                var parentEntity = GetEntity(parentId);
                if (parentEntity != null)
                {
                    if (ContainsEntity(parentEntity.EntityGuid) || ContainsEntity(parentEntity.EntityGuid))
                    {
                        return MonitorEvents;
                    }
                }
            }
            return false;
        }
        public override bool ProcessEvent(FieldsCollection fields)
        {
            // When current fields exist and the incoming fields carry both a trigger time and a
            // priority, the base result is replaced by the ranking below.
            bool processed = base.ProcessEvent(fields);

            if (Fields != null)
            {
                //  Keep most important alarm
                if (fields.Contains("AlarmTriggerTime") && fields.Contains("AlarmPriority"))
                {
                    DateTime triggerTime = Fields.GetValueOrDefault<DateTime>("AlarmTriggerTime");
                    // Current fields without a priority count as 255, so any incoming alarm with a
                    // lower number replaces them. A tie keeps the newcomer when it triggered at
                    // the same time or later.
                    int priority = Fields.Contains("AlarmPriority") ? Fields.GetValueOrDefault<int>("AlarmPriority") : 255;
                    processed = false;
                    if (priority > fields.GetValueOrDefault<Int32>("AlarmPriority"))
                    {
                        processed = true;
                    }
                    else if (priority == fields.GetValueOrDefault<Int32>("AlarmPriority") && triggerTime <= fields.GetValueOrDefault<DateTime>("AlarmTriggerTime"))
                    {
                        processed = true;
                    }
                }
            }

            if (processed)
            {
                //Update Fields
                var relatedMapObjects = GetChildMapObjects(fields);
                foreach (IMapObject relatedMapObject in relatedMapObjects)
                {
                    //  The map status icon should be updated only if 
                    //  the view exists
                    if (MapInstance.GetView(relatedMapObject.Guid) != null)
                    {
                        relatedMapObject.Fields = fields;
                    }
                }

                Fields = fields;
                if (Fields != null)
                {
                    AlarmState = fields.GetValueOrDefault<AlarmState>("AlarmState");
                    // The alarm entity is looked up from the stored fields to recolor the marker.
                    // Without a matching alarm, the previous brush stays.
                    IBOAlarm alarm = this.Workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(Fields.GetValueOrDefault<Guid>("AlarmGuid"));
                    if (alarm != null)
                    {
                        BackgroundColor = new SolidColorBrush(alarm.AlarmColor);
                    }
                }
            }

            return false;
        }

        // Clears the marker's own fields and the fields of every member related to the given
        // fields, found by the same matching as ProcessEvent.
        public override void ClearFields(FieldsCollection fields)
        {
            base.ClearFields(fields);
            Fields = null;
            foreach (var mapObject in GetChildMapObjects(fields))
            {
                mapObject.Fields = null;
            }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            // Clusters of 1000 or more items are raised one level above their map object's
            // z-index, so the largest groups draw on top.
            int zIndex = MapObject.ZIndex;
            var textBox = GetTemplateChild("m_textBlockCount") as TextBlock;
            if (textBox != null)
            {
                // ApproximateCount is computed only by the MOCluster constructor. The other
                // constructors leave it unset.
                textBox.Text = ApproximateCount;
            }
            if (Items.Count() >= 1000)
            {
                zIndex += 1;
            }
            Panel.SetZIndex(this, zIndex);
            base.OnApplyTemplate();
        }

        // Compares only members that have a link, and is true when any linked id appears in the
        // given list.
        private bool ContainsEntity(IList<Guid> entityIds)
        {
            var intersectSet = Items.Where(x => x.Link != null).Select(x => x.Link.Value).Intersect(entityIds);
            return intersectSet.Any();
        }

        private bool ContainsEntity(Guid entityId)
        {
            return Items.Any(x => x.Link == entityId);
        }
        
        protected override IMapObject CreateMapObject()
        {
            return new MOCluster();
        }
        
        // When the alarm exists, returns members linked to the alarm entity or to one of its
        // attached entities. Otherwise it returns members linked to the source's parent from
        // GetEntity. Both paths give an empty list when nothing matches.
        private List<IMapObject> GetChildMapObjects(FieldsCollection fields)
        {
            Guid alarmId = fields.GetValueOrDefault<Guid>("AlarmGuid");
            Guid sourceId = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            List<IMapObject> returnList = new List<IMapObject>();
            var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmId);
            if (alarm != null)
            {
                foreach (var child in Items)
                {
                    if (child.Link == alarm.EntityGuid)
                    {
                        returnList.Add(child);
                    }
                    else if (child.Link != null && alarm.AttachedEntities.Contains(child.Link.Value))
                    {
                        returnList.Add(child);
                    }
                }
                return returnList;
            }
            else
            {
                var parentEntity = GetEntity(sourceId);
                if (parentEntity != null)
                {
                    foreach (var mapObject in Items.Where(mapObject => mapObject.Link == parentEntity.EntityGuid))
                    {
                        returnList.Add(mapObject);
                    }
                }
            }
            return returnList;
        }
        

        // Returns null for unknown ids, for entity types not listed, and for access points with no
        // parent area. Elevators, floor groups and SecurityCenter entities map to themselves.
        private Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity GetEntity(Guid sourceId)
        {
            IBOEntity sourceEntity = Proxy.EntityManager.GetEntity<IBOEntity>(sourceId);
            Guid parentAreaId = Guid.Empty;
            IBOEntity parentEntity = null;//Entity for which we want to fetch the status icons associated with.
            if (sourceEntity != null)
            {
                switch (sourceEntity.Type)
                {
                    case EntityType.AccessPoint:
                        IBOAccessPoint accessPoint = sourceEntity as IBOAccessPoint;
                        if (accessPoint != null)
                        {
                            parentAreaId = accessPoint.GetParentAPG();
                            if (parentAreaId != Guid.Empty)
                            {
                                parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parentAreaId);
                            }
                        }
                        break;
                    case EntityType.Elevator:
                        parentEntity = sourceEntity;
                        break;
                    case EntityType.FloorGroup:
                        parentEntity = sourceEntity;
                        break;
                    case EntityType.SecurityCenter:
                        parentEntity = sourceEntity;
                        break;
                }
            }
            return parentEntity;
        }
    }
}
