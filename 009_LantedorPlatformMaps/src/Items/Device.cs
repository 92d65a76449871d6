/*
 * Keeps a map item in step with a security device. Every constructor and each MODevice
 * invalidation run InitDevice, which loads stored behaviors, state colors, background and state
 * visibility. Initialize and entity-id changes read the device type through the entity manager.
 * Each Update call refreshes the custom icon on the dispatcher, then recomputes the state brush
 * and active flag in UpdateState. For an output with at least one behavior, a single click selects
 * the item and shows a trigger list that is built once, and the chosen behavior reaches Trigger.
 * FillMapObject writes behaviors and background back into the MODevice.
 */
namespace Lantedor.Platform.Maps.Items
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.IntrusionDetection.Common.Enumerations;
    using Lantedor.Mapping.Interface;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Platform.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.Configuration;
    using Lantedor.Platform.Maps.Controls;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Objects;
    using Lantedor.Synergis.Routables.Events;
    using Sentinel = Lantedor.Synergis.Common.Enumerations;
    using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

    /// <summary>
    /// An entity map item representing a device.
    /// </summary>
    [MapLayer("{B58EC961-8673-4E09-B86C-E61654B48DAB}", 99, 800)]
    public class Device : EntityMapItem
    {
        /// <summary>
        /// A dependency property for <see cref="DeviceType"/>.
        /// </summary>
        public static readonly DependencyProperty DeviceTypeProperty = DependencyProperty.Register(nameof(DeviceType), typeof(Sentinel.DeviceType), typeof(Device), new PropertyMetadata(Sentinel.DeviceType.Undefined));

        /// <summary>
        /// A dependency property for <see cref="OutputBehaviors"/>.
        /// </summary>
        public static readonly DependencyProperty OutputBehaviorsProperty = DependencyProperty.Register(nameof(OutputBehaviors), typeof(List<OutputBehaviorItem>), typeof(Device), new PropertyMetadata(null));

        /// <summary>
        /// A dependency property for <see cref="IsActiveInput"/>.
        /// </summary>
        public static readonly DependencyProperty IsActiveInputProperty = DependencyProperty.Register(nameof(IsActiveInput), typeof(bool), typeof(Device), new PropertyMetadata(false));

        /// <summary>
        /// A dependency property for <see cref="IsInput"/>
        /// </summary>
        public static readonly DependencyProperty IsInputProperty = DependencyProperty.Register(nameof(IsInput), typeof(bool), typeof(Device), new PropertyMetadata(false));

        /// <summary>
        /// A dependency property for <see cref="IsStateEllipseVisible"/>
        /// </summary>
        public static readonly DependencyProperty IsStateEllipseVisibleProperty = DependencyProperty.Register(nameof(IsStateEllipseVisible), typeof(bool), typeof(Device), new PropertyMetadata(false));

        /// <summary>
        /// A dependency property for <see cref="IsAlarmStateActive"/>.
        /// </summary>
        public static readonly DependencyProperty IsAlarmStateActiveProperty = DependencyProperty.Register(nameof(IsAlarmStateActive), typeof(bool), typeof(Device), new PropertyMetadata(false));

        /// <summary>
        /// A dependency property for <see cref="IsInputInBypassedState"/>.
        /// </summary>
        public static readonly DependencyProperty IsInputInBypassedStateProperty = DependencyProperty.Register(nameof(IsInputInBypassedState), typeof(bool), typeof(Device), new PropertyMetadata(false));

        /// <summary>
        /// The popup content.
        /// </summary>
        private FrameworkElement m_popupContent;

        static Device()
        {
            // Points the default style key at this type so WPF applies the Device template, which
            // OnApplyTemplate then searches for PART_Ellipse.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Device), new FrameworkPropertyMetadata(typeof(Device)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Device"/> class.
        /// </summary>
        public Device()
        {
            // With no map object, InitDevice sets an empty behavior list, a green background and
            // state colors seeded from InputState.
            InitDevice(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Device"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public Device(Guid entityId)
            : base(entityId)
        {
            InitDevice(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Device"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public Device(MODevice device)
            : base(device)
        {
            // Loads the stored behaviors, colors and, outside the designer, background and state
            // visibility from the map object.
            InitDevice(device);
        }

        /// <summary>
        /// Gets a value indicating whether this device is an active input.
        /// </summary>
        /// <value><c>true</c> if the device is an active input; otherwise, <c>false</c>.</value>
        public bool IsActiveInput
        {
            get
            {
                return (bool)GetValue(IsActiveInputProperty);
            }

            set
            {
                SetValue(IsActiveInputProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is input.
        /// </summary>
        /// <value><c>true</c> if this instance is input; otherwise, <c>false</c>.</value>
        public bool IsInput
        {
            get
            {
                return (bool)GetValue(IsInputProperty);
            }
        set
            {
                SetValue(IsInputProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is output.
        /// </summary>
        /// <value><c>true</c> if this instance is output; otherwise, <c>false</c>.</value>
        private bool IsOutput
        {
            get
            {
                // Only these three types count as outputs; any other type, Undefined included,
                // makes UpdateDeviceType and UpdateState set IsInput to true, since both set it to
                // the negation of this value.
                return
                    DeviceType == Sentinel.DeviceType.Output ||
                    DeviceType == Sentinel.DeviceType.Relay ||
                    DeviceType == Sentinel.DeviceType.GateController;
            }
        }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        public Sentinel.DeviceType DeviceType
        {
            get
            {
                return (Sentinel.DeviceType)GetValue(DeviceTypeProperty);
            }

set
            {
                SetValue(DeviceTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets the id of the layer this item is associated with.
        /// </summary>
        public override Guid LayerId =>
                new Guid("{B58EC961-8673-4E09-B86C-E61654B48DAB}");

        /// <summary>
        /// Gets or sets the output behavioras.
        /// </summary>
        /// <value>The output behavioras.</value>
        public List<OutputBehaviorItem> OutputBehaviors
        {
            get
            {
                return (List<OutputBehaviorItem>)GetValue(OutputBehaviorsProperty);
            }
            set
            {
                SetValue(OutputBehaviorsProperty, value);
            }
        }

        /// <summary>
        /// Gets the supported entities.
        /// </summary>
        /// <value>The supported entities.</value>
        public override System.Collections.Generic.IList<EntityType> SupportedEntityTypes
        {
            get
            {
                EntityTypeCollection entities = new EntityTypeCollection();
                // Limits the device subtypes that can be placed as this item, passed as byte
                // values of the enumeration; intrusion areas are added with an empty subtype
                // array.
                entities.Add(EntityType.Device, new byte[] { (byte)DeviceType.Input, (byte)DeviceType.Output, (byte)DeviceType.IntrusionInput, (byte)DeviceType.IntrusionOutput, (byte)DeviceType.Relay, (byte)DeviceType.GateController, (byte)DeviceType.DormakabaInput });
                entities.Add(EntityType.IntrusionArea, Array.Empty<byte>());
                return entities;
            }
        }

        /// <summary>
        /// Gets the item type.
        /// </summary>
        /// <value>The type.</value>
        public override Guid Type
        {
            get { return EntityTypeId.Device; }
        }

        /// <summary>
        /// Gets a value indicating whether state ellipse is visible.
        /// </summary>
        /// <value><c>true</c> if state ellipse is visible; otherwise, <c>false</c>.</value>
        public bool IsStateEllipseVisible
        {
            get
            {
                return (bool)GetValue(IsStateEllipseVisibleProperty);
            }

            set
            {
                SetValue(IsStateEllipseVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the underlying input's state is <see cref="Lantedor.IntrusionDetection.Common.Enumerations.InputAlarmState.Activated"/>.
        /// </summary>
        public bool IsAlarmStateActive
        {
            get
            {
                return (bool)GetValue(IsAlarmStateActiveProperty);
            }
            set
            {
                SetValue(IsAlarmStateActiveProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the underlying input's state is <see cref="Lantedor.IntrusionDetection.Common.Enumerations.BypassedState.Bypassed" />.
        /// </summary>
        public bool IsInputInBypassedState
        {
            get
            {
                return (bool)GetValue(IsInputInBypassedStateProperty);
            }

            set
            {
                SetValue(IsInputInBypassedStateProperty, value);
            }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast leaves EllipseSelection null when the template has no element named
            // PART_Ellipse or that element is not an Ellipse.
            EllipseSelection = Template.FindName("PART_Ellipse", this) as Ellipse;
        }

        /// <inheritdoc />
        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            // Runs after base initialization because UpdateDeviceType reads through Proxy and does
            // nothing while Proxy is null.
            UpdateDeviceType();
        }

        /// <inheritdoc />
        public override bool IsUpdateRequired(EventUpdateData updateData)
        {
            // A refresh requested by the base item always wins, whatever the event is about.
            if (base.IsUpdateRequired(updateData))
            {
                return true;
            }

            // We need to refresh the item only if the update data is about our entity
            // or the input bypass state or alarm state changed.
            if (updateData.EntityGuid == m_entityId && (updateData.ValidFlag.HasFlag(ValidFlags.BypassedState) || updateData.ValidFlag.HasFlag(ValidFlags.AlarmState)))
            {
                return true;
            }

            // Events for other entities, or for this entity without bypass or alarm flags, do not
            // lead to Update.
            return false;
        }

        /// <summary>
        /// Triggers the specified behavior item.
        /// </summary>
        /// <param name="item">The behavior item.</param>
        public void Trigger(OutputBehaviorItem item)
        {
            // The device is fetched again on every call; if the entity manager does not return it,
            // nothing is triggered and the selection is left alone.
            var device = Proxy.EntityManager.GetEntity<IBODevice>(EntityId);
            if (device != null)
            {
                // Sends the chosen behavior's id to the device, then selects this item in the map
                // host when one is attached.
                device.TriggerOutput(item.OutputBehaviorId);

                if (MapHost != null)
                {
                    MapHost.SelectItem(this);
                }
            }
        }

        /// <inheritdoc />
        public override void Update(EventUpdateData updateData)
        {
            // The base update runs first; the icon and state work below comes after it.
            base.Update(updateData);

            // Icon and ellipse are UI properties, so this work is queued on the dispatcher; it is
            // queued before the action UpdateState queues, so at equal priority the icon change is
            // applied first.
            Action action = () =>
            {
                // If the proxy is not null meaning the map is loaded and visible and not just loading.
                if (Proxy != null)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(EntityId);
                    if (entity == null)
                    {
                        return;
                    }

                    // Guid.Empty means no custom icon, which clears Icon and hides the ellipse in
                    // the else branch.
                    m_customIconId = entity.CustomIcon;
                    if (m_customIconId != Guid.Empty)
                    {
                        Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false, false, m_customIconId);

                        // Display the ellipse that indicates the item is custom.
                        if (this.IsInput)
                        {
                            // Outputs never turn the ellipse on here, while the else branch hides
                            // it for every device type.
                            this.IsStateEllipseVisible = true;
                        }
                    }
                    else
                    {
                        Icon = null;

                        // hide the ellipse that indicates the item is custom.
                        this.IsStateEllipseVisible = false;
                    }
                }
            };

            // BeginInvoke returns at once, so UpdateState and UpdateBackgroundState below run
            // before the queued icon action.
            Dispatcher.BeginInvoke(action);

            // Needs to be done if the state of the device has changed
            UpdateState();

            // Needs to be done if a tracked object has changed it's state to change the background
            UpdateBackgroundState();
        }

        /// <summary>
        /// Builds the trigger list once and keeps it in m_popupContent for later clicks; in the
        /// designer, for inputs, or with no behaviors it stays null, so a later call tries again.
        /// </summary>
        private void EnsureContentBuilt()
        {
            if (m_popupContent == null)
            {
                if (!IsInDesignerMode && IsOutput && OutputBehaviors.Any())
                {
                    m_popupContent = new OutputTriggerList(this);
                }
            }
        }

        /// <summary>
        /// Copies the entity's device type and derives IsInput from it; with no proxy or no
        /// matching entity both keep their current values.
        /// </summary>
        private void UpdateDeviceType()
        {
            if (Proxy != null)
            {
                var entity = Proxy.EntityManager.GetEntity<IBODevice>(m_entityId);
                if (entity != null)
                {
                    DeviceType = entity.DeviceType;
                    IsInput = !IsOutput;
                }
            }
        }

        /// <summary>
        /// Reloads settings from a map object, or fills defaults when it is null; it runs from
        /// every constructor and again on each MODevice invalidation.
        /// </summary>
        private void InitDevice(MODevice mapObject)
        {
            if (mapObject == null)
            {
                OutputBehaviors = new List<OutputBehaviorItem>();
                Background = new SolidColorBrush(Colors.Green);
                this.ItemStateColors = new List<MapItemStateColor>();

                IsStateVisible = true;
            }
            else
            {
                // A null behavior list becomes an empty list, so the Any calls in click, cursor
                // and popup code do not receive null.
                OutputBehaviors = mapObject.OutputBehaviors ?? new List<OutputBehaviorItem>();
                this.ItemStateColors = mapObject.StateColors;

                // If we are in the designer, we do not want to override the initial
                // state.
                if (!IsInDesignerMode)
                {
                    // Designer mode keeps the item's own background and state visibility instead
                    // of the stored ones.
                    Background = mapObject.Background;
                    IsStateVisible = mapObject.IsStateVisible;
                }

                // UpdateState checks MapHost; while it is null it only queues a transparent brush
                // and an inactive flag.
                UpdateState();
                Background = Background ?? new SolidColorBrush(Colors.Green);
            }

            // An empty color list is seeded from InputState, so each state that carries a color
            // attribute gets a visible entry.
            if (ItemStateColors.Count == 0)
            {
                SetItemState();
            }
        }

        private void SetItemState()
        {
            // Enum members without a ColorAttribute are skipped; each kept member stores its
            // numeric value as State. Example: an attribute with A 255, R 255, G 0, B 0 gives an
            // opaque red entry.
            foreach (InputState item in Enum.GetValues(typeof(InputState)))
            {
                var mapItemStateColor = new MapItemStateColor();
                var attributeOfType = item.GetAttributeOfType<ColorAttribute>();
                if (attributeOfType != null)
                {
                    mapItemStateColor.Color = Color.FromArgb(attributeOfType.A, attributeOfType.R, attributeOfType.G, attributeOfType.B);
                    mapItemStateColor.State = (int)item;
                    mapItemStateColor.Visible = true;

                    ItemStateColors.Add(mapItemStateColor);
                }
            }
        }

        /// <inheritdoc />
        protected override bool HandleDoubleClick()
        {
            // Returning false reports the double click as not handled by this item.
            return false;
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Shows the hand cursor under the same conditions in which HandleSingleClick acts.
            if (IsOutput && MapHost != null && OutputBehaviors.Any())
            {
                Cursor = Cursors.Hand;
            }
        }

        /// <inheritdoc />
        protected override bool HandleSingleClick()
        {
            bool handled = false;
            if (IsOutput && MapHost != null && OutputBehaviors.Any())
            {
                // IsSelected is read after SelectItem, so the branch follows the selection state
                // the host leaves; when the item is not selected, the popup notification is
                // hidden.
                MapHost.SelectItem(this);

                if (IsSelected)
                {
                    EnsureContentBuilt();
                    if (m_popupContent != null)
                    {
                        MapHost.DisplayContent(this, m_popupContent);
                        // The click counts as handled only when a popup could be built and shown.
                        handled = true;
                    }
                }
                else
                {
                    MapHost.HideNotification(this);
                    handled = true;
                }
            }

            // False for inputs, items without a host or behaviors, and selected items whose popup
            // could not be built.
            return handled;
        }

        /// <inheritdoc />
        protected override IMapObject CreateMapObject()
        {
            // Supplies the MODevice that FillMapObject later fills with behaviors and background.
            return new MODevice();
        }

        /// <inheritdoc />
        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();

            // A new entity id can point at a device of another type, so type and IsInput are read
            // again.
            UpdateDeviceType();
        }

        /// <inheritdoc />
        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);

            // Only MODevice invalidations hide the popup and reload the item; other map objects
            // pass through the base handling alone.
            if (MapObject is MODevice)
            {
                var device = MapObject as MODevice;

                // We need to hide the popup on the device.
                // In the case when a map is open and the config
                // changes (through the renaming of an output by
                // another client) the popup cannot be closed
                // because the notification will not be found in
                // the notifiication list in WorkspaceMapManager
                if (MapHost != null)
                {
                    MapHost.HideNotification(this);
                }

                // Reloading reapplies stored behaviors and colors and runs UpdateState.
                InitDevice(device);

                if (this.IsInput)
                {
                    // Only inputs refresh their background after the reload.
                    UpdateBackgroundState();
                }
            }
        }

        /// <summary>
        /// Turns the device's running state and input or output state into a state brush and an
        /// active flag, then applies both on the dispatcher. Example: an input whose RunningState
        /// is Stopped is treated as Undefined and gets OfflineStateBrush, while Starting becomes
        /// Undetermined and gets WarningStateBrush.
        /// </summary>
        private void UpdateState()
        {
            Brush stateColor = null;
            bool isActive = false;

            if (MapHost == null)
            {
                // Without a map host no lookup is made: the brush is transparent and the item is
                // not active.
                stateColor = Brushes.Transparent;
            }
            else
            {
                IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(m_entityId);
                // Both lookups use the same id; the intrusion view is read only when DeviceType is
                // already IntrusionInput, and this check runs before DeviceType is refreshed
                // below.
                IBOIntrusionInputDevice intrusionInputDevice = Proxy.EntityManager.GetEntity<IBOIntrusionInputDevice>(m_entityId);

                if (intrusionInputDevice != null && DeviceType == DeviceType.IntrusionInput)
                {
                    this.IsAlarmStateActive = intrusionInputDevice.AlarmState == InputAlarmState.Activated;
                    this.IsInputInBypassedState = intrusionInputDevice.BypassedState == BypassedState.Bypassed;
                }

                if (device != null)
                {
                    // DeviceType is refreshed from the entity on every state update, so the input
                    // and output checks below use the current type.
                    DeviceType = device.DeviceType;
                    if (DeviceType == DeviceType.Input || DeviceType == DeviceType.IntrusionInput || DeviceType == DeviceType.DormakabaInput)
                    {
                        var currentInputState = device.InputState;

                        // The running state overrides the reported input state; other running
                        // states keep the reported value.
                        switch (device.RunningState)
                        {
                            case RunningState.Stopped:
                                currentInputState = InputState.Undefined;
                                break;
                            case RunningState.Starting:
                                currentInputState = InputState.Undetermined;
                                break;
                        }

                        // States not listed here leave stateColor null.
                        switch (currentInputState)
                        {
                            case InputState.Active:
                                isActive = true;
                                stateColor = Brushes.Transparent;
                                break;
                            case InputState.ForcedOpen:
                            case InputState.Inactive:
                                stateColor = Brushes.Transparent;
                                break;
                            case InputState.Held:
                            case InputState.Timeout:
                            case InputState.Undetermined:
                                stateColor = WarningStateBrush;
                                break;
                            case InputState.Undefined:
                                stateColor = OfflineStateBrush;
                                break;
                        }
                    }

                    if (IsOutput)
                    {
                        var currentOutputState = device.OutputState;
                        // A stopped output is treated as Off, so it is never marked active.
                        if (device.RunningState == RunningState.Stopped)
                        {
                            currentOutputState = OutputState.Off;
                        }

                        // Example: a running output reporting Active sets isActive and a
                        // transparent brush; On and Off give the same brush with isActive false.
                        switch (currentOutputState)
                        {
                            case OutputState.Active:
                                isActive = true;
                                stateColor = Brushes.Transparent;
                                break;
                            case OutputState.Off:
                            case OutputState.On:
                                stateColor = Brushes.Transparent;
                                break;
                        }
                    }

                    // IsInput is kept as the negation of IsOutput for the refreshed type.
                    IsInput = !IsOutput;
                }
            }

            // Both results are applied together in one dispatcher action, so StateColor and
            // IsActiveInput change in the same pass on the UI thread.
            Action action = () =>
            {
                StateColor = stateColor;
                IsActiveInput = isActive;
            };

            Dispatcher.BeginInvoke(action);
        }

        /// <inheritdoc />
        protected override void FillMapObject(IMapObject obj)
        {
            // The base fills the shared fields; only device behaviors and background are added
            // here.
            base.FillMapObject(obj);

            MODevice mapObject = obj as MODevice;

            if (mapObject != null)
            {
                mapObject.OutputBehaviors = this.OutputBehaviors;
                mapObject.Background = Background;
            }
        }
    }
}
