/*
 * Displays an alarm entity on the map and tracks its AlarmState, exposed both as the State
 * dependency property and through IAlarmSupport. SupportsEvent sets the state from incoming fields
 * whose AlarmGuid is this item's entity, and a change to Acknowledged hides the tile and
 * notification and deselects the item. Initialize caches the IBOAlarm, so IsUpdateRequired and
 * Update can detect a changed custom icon and apply it on the dispatcher thread. Display and
 * single clicks defer to AlarmSupportHelper, and a change of entity while monitoring resets the
 * state and refreshes alarm notifications.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Monitoring;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Routables.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Lantedor.Platform.Common.Core;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    [FeatureAvailability("4E68DE20-CB66-40f2-BD52-90DD7A011D20")]
    [MapLayer("{A30D01AD-8606-496B-B9E9-2FF61AC4BB00}", 1374, 2600)]
    public class Alarm : EntityMapItem, IAlarmSupport
    {
        /// <summary>
        /// Identifies the <see cref="State"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(nameof(State), typeof(AlarmState), typeof(Alarm), new PropertyMetadata(AlarmState.Inactive, OnPropertyStateChanged));

        /// <summary>
        /// Cached by Initialize and refreshed when the entity id changes; null until then, or when the workspace is null or the lookup
        /// finds nothing; the icon logic in IsUpdateRequired and Update is skipped while it is
        /// null.
        /// </summary>
        private IBOAlarm m_boAlarm;     

        /// <summary>
        /// Gets the LayerId of the MapObject.
        /// </summary>
        public override Guid LayerId
        {
            // Returns the same identifier that the MapLayer attribute on this class declares.
            get { return new Guid("{A30D01AD-8606-496B-B9E9-2FF61AC4BB00}"); }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public AlarmState State
        {
            get { return (AlarmState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        #region IAlarmSupport Members

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public AlarmState AlarmState
        {
            // Passes straight through to State, so a set from either side runs the same change
            // callback.
            get { return State; }
            set { State = value; }
        }

        #endregion

        /// <summary>
        /// Gets the supported entity types.
        /// </summary>
        /// <value>The supported entity types.</value>
        public override IList<EntityType> SupportedEntityTypes
        {
            // Builds a new list on each read, so callers cannot change what the item supports.
            get { return new List<EntityType> { EntityType.Alarm }; }
        }

        /// <summary>
        /// Gets whether the map object support hiding events.
        /// </summary>
        protected override bool SupportHideEvents
        {
            get
            {
                return false;
            }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Alarm; }
        }

        /// <summary>
        /// Initializes the <see cref="Alarm"/> class.
        /// </summary>
        static Alarm()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Alarm), new FrameworkPropertyMetadata(typeof(Alarm)));
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Alarm"/> class.
        /// </summary>
        public Alarm()
            : base()
        {
            // Inactive is already the registered default, so this assignment does not change the
            // effective value and does not run OnStateChanged.
            State = AlarmState.Inactive;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Alarm"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public Alarm(Guid entityId)
            : base(entityId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Alarm"/> class.
        /// </summary>
        /// <param name="alarm">The alarm.</param>
        public Alarm(MOAlarm alarm)
            : base(alarm)
        {
        }

        /// <summary>
        /// Called when [property state changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnPropertyStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback forwards to the instance, so the acknowledged handling runs
            // however State is set.
            var alarm = d as Alarm;
            if (alarm != null)
            {
                alarm.OnStateChanged();
            }
        }

        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var rectangleSelection = this.GetTemplateChild("PART_Grid") as Grid;
            if (rectangleSelection != null)
            {
                // Refreshes the grid's tooltip binding so that it reflects the values present when
                // the template is applied.
                var bindingExpression = rectangleSelection.GetBindingExpression(ToolTipProperty);
                bindingExpression?.UpdateTarget();
            }

            // Stays null when the template has no PART_Ellipse.
            EllipseSelection = Template.FindName("PART_Ellipse", this) as Ellipse;
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="mapInstance">The map instance.</param>
        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            if (workspace != null)
            {
                // Runs after the base call, which is where EntityId is expected to be usable for
                // the lookup.
                m_boAlarm = workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(EntityId);
            }
        }

        public override bool IsUpdateRequired(EventUpdateData update)
        {
            if (base.IsUpdateRequired(update))
            {
                return true;
            }

            // An update asks for a refresh when it targets this alarm and the cached alarm's
            // custom icon differs from the one last applied.
            if (update.EntityGuid == m_entityId && update.EntityType == EntityType.Alarm && m_boAlarm != null && m_boAlarm.CustomIcon != m_customIconId)
            {
                return true;
            }

            return false;
        }

        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);

            if (m_boAlarm == null)
            {
                return;
            }

            // The icon is set through the dispatcher so that it changes on the UI thread, and the
            // callback checks the cached alarm again because it runs later.
            var callback = new Action(() =>
            {
                if (m_boAlarm == null)
                {
                    return;
                }

                // Records the applied icon, so IsUpdateRequired stops reporting a change until the
                // alarm's icon changes again.
                m_customIconId = m_boAlarm.CustomIcon;

                if (m_customIconId != Guid.Empty)
                {
                    Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false, false, m_customIconId);
                }
                else
                {
                    // Without a custom icon the item clears Icon rather than keeping the previous
                    // custom image.
                    Icon = null;
                }
            }
            );

            Dispatcher.BeginInvoke(callback);
        }

        public override bool SupportsEvent(FieldsCollection fields)
        {
            if (fields == null || Proxy == null)
            {
                return false;
            }

            // Accepts the event only when the alarm entity exists, a map host is present and the
            // event's AlarmGuid is this item's entity.
            var alarmId = fields.GetValueOrDefault<Guid>("AlarmGuid");
            var alarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmId);

            if (alarm != null
                && MapHost != null && EntityId == alarmId)
            {
                // Changes State as a side effect of the check, so an acknowledged state here hides
                // the tile at once; a missing AlarmState field gives the enum's default value.
                State = fields.GetValueOrDefault<AlarmState>("AlarmState");
                return true;
            }

            return false;
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOAlarm();
        }

        /// <summary>
        /// Called when [entity id changed].
        /// </summary>
        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();

            m_boAlarm = Proxy?.EntityManager.GetEntity<IBOAlarm>(EntityId);

            // The reset runs only while the host is monitoring, so that notifications are not left
            // for the previous entity.
            if (MapHost != null && MapHost.IsMonitoring && MapHost.Monitoring != null)
            {
                State = AlarmState.Inactive;
                if (MapHost.HasNotification(this))
                {
                    MapHost.HideNotification(this);
                }

                MapHost.Monitoring.UpdateAlarmsNotifications();
            }
        }

        /// <summary>
        /// Displays this instance.
        /// </summary>
        protected override bool Display()
        {
            // Opens the alarm only while it is active, and always returns false whatever happened.
            if (MapHost != null && State == AlarmState.Active)
            {
                AlarmSupportHelper.DisplayActiveAlarm(Workspace, EntityId);
            }

            return false;
        }

        /// <summary>
        /// Handles the single click.
        /// </summary>
        protected override bool HandleSingleClick()
        {
            bool handled = false;

            if (MapHost != null)
            {
                // Selects the item before delegating, so the helper sees it selected and decides
                // whether the click is handled.
                MapHost.SelectItem(this);

                handled = AlarmSupportHelper.HandleAlarmSingleClick(this, Workspace, EntityId, State);
            }

            return handled;
        }

        /// <summary>
        /// Called when state is changed.
        /// </summary>
        private void OnStateChanged()
        {
            // Only the move to Acknowledged has side effects here; other state changes leave the
            // tile, notification and selection as they were.
            if(State == AlarmState.Acknowledged)
            {
                HideTile();
                HideNotification();
                IsSelected = false;
            }
        }
    }
}
