/*
 * Keeps a device's viewing sector on the map: its direction, spread, reach, height and offset are
 * dependency properties, coerced into bounds. Each change is passed to a FieldOfViewAdorner that
 * draws the sector, and then ValueUpdated is raised. Values are read from an MOFieldOfViewEntity
 * in the constructor and in OnInvalidated, and written back in FillMapObject. The adorner is
 * created on demand when ShowFieldOfView becomes true and added to the map's layer manager; it is
 * removed from the layer when ShowFieldOfView becomes false. It is moved to the item's canvas
 * position on every move. Copying Pan into HardwareOffset is held back while ComputeFieldOfView is
 * on, until that flag turns off or the item is saved.
 */
namespace Lantedor.Platform.Maps.Items
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Mapping.Interface;
    using Lantedor.Net;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Controls;
    using Lantedor.Platform.Maps.Editor;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Mapping.Layers;

    /// <summary>
    /// Base for map items whose viewing area is drawn. Subclasses must supply IsFixed and a real
    /// map object, because CreateMapObject here returns null.
    /// </summary>
    public abstract class FieldOfViewMapItem : EntityMapItem, Lantedor.Platform.Interfaces.Maps.IFieldOfViewMapObject, IMapObjectViewGroup
    {
        public const int MaxAltitudeInMeters = 500;

        /// <summary>
        /// Cap applied by the MaxDistance setter. Since Distance is in turn capped by MaxDistance,
        /// assignments through the CLR setters keep both at or below 500.
        /// </summary>
        public const int MaxDistanceLimitInMeters = 500;

        /// <summary>
        /// Default 45. Coerced into the range 0 to 359.99, with exactly 180 moved to 179.99 (see
        /// CoerceAngleOfViewProperty).
        /// </summary>
        public static readonly DependencyProperty AngleOfViewProperty = DependencyProperty.Register(nameof(AngleOfView), typeof(double), typeof(FieldOfViewMapItem), new PropertyMetadata(45.0, OnPropertyAngleOfViewChanged, CoerceAngleOfViewProperty));

        /// <summary>
        /// No coercion. The value becomes the adorner's Angle, not this item's Angle property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(nameof(Offset), typeof(double), typeof(FieldOfViewMapItem), new PropertyMetadata(OnOffsetChanged));

        /// <summary>
        /// Default 90. Coerced by CoerceAngleProperty: values below 1 become 359.99, and the rest
        /// wrap modulo 360.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(nameof(Angle), typeof(double), typeof(FieldOfViewMapItem), new PropertyMetadata(90.0, OnPropertyAngleChanged, CoerceAngleProperty));

        /// <summary>
        /// Default 100, kept above zero by coercion. The cap against MaxDistance is applied only in
        /// the CLR setter, so it is skipped when the value is set through SetValue or a binding.
        /// </summary>
        public static readonly DependencyProperty DistanceProperty = DependencyProperty.Register(nameof(Distance), typeof(double), typeof(FieldOfViewMapItem), new PropertyMetadata(100.0, OnPropertyDistanceChanged, CoerceDistanceProperty));

        /// <summary>
        /// Default 100. Lowering it also pulls Distance down (see OnMaxDistanceChanged).
        /// </summary>
        public static readonly DependencyProperty MaxDistanceProperty = DependencyProperty.Register(nameof(MaxDistance), typeof(double), typeof(FieldOfViewMapItem), new PropertyMetadata(100.0, OnPropertyMaxDistanceChanged));

        public static readonly DependencyProperty FieldOfViewProperty = DependencyProperty.Register(nameof(FieldOfView), typeof(Visual), typeof(FieldOfViewMapItem), new PropertyMetadata(null));

        /// <summary>
        /// Turning this on creates the adorner and attaches it to the map layer. Turning it off
        /// detaches the adorner and drops the reference.
        /// </summary>
        public static readonly DependencyProperty ShowFieldOfViewProperty = DependencyProperty.Register(nameof(ShowFieldOfView), typeof(bool), typeof(FieldOfViewMapItem), new PropertyMetadata(false, OnPropertyShowFieldOfViewChanged));

        public static readonly DependencyProperty AltitudeProperty = DependencyProperty.Register(nameof(Altitude), typeof(double), typeof(FieldOfViewMapItem), new PropertyMetadata(OnAltitudeChanged));
        
        /// <summary>
        /// When this turns off, any pending HardwareOffset update is applied.
        /// </summary>
        public static readonly DependencyProperty ComputeFieldOfViewProperty = DependencyProperty.Register(nameof(ComputeFieldOfView), typeof(bool), typeof(FieldOfViewMapItem), new PropertyMetadata(false, OnComputeFieldOfViewPropertyChanged));

        /// <summary>
        /// Bound one way from the map instance in OnLoaded. Each change also copies its value into
        /// ComputeFieldOfView.
        /// </summary>
        public static readonly DependencyProperty BlindSpotDetectionEnabledProperty = DependencyProperty.Register(nameof(BlindSpotDetectionEnabled), typeof(bool), typeof(FieldOfViewMapItem), new PropertyMetadata(false, OnPropertyBlindSpotDetectionEnabledChanged));

        /// <summary>
        /// Lets a later ApplyVisibility cancel a redraw that is still waiting at idle priority.
        /// </summary>
        private CancellationTokenSource m_FoVUpdateCancellationTokenSource;

        /// <summary>
        /// Null while the field of view is hidden or no Workspace is available. Every redraw call
        /// checks for null first.
        /// </summary>
        protected FieldOfViewAdorner m_fovAdorner;

        /// <summary>
        /// Set by ApplyNewOffset while ComputeFieldOfView is on. It is cleared when Pan is copied
        /// into HardwareOffset, either when ComputeFieldOfView turns off or in FillMapObject.
        /// </summary>
        private bool m_isHardwareOffsetUpdatePending;

        /// <summary>
        /// Raised after changes to altitude, angle, angle of view, distance, max distance and
        /// offset, but not after a visibility change.
        /// </summary>
        public event EventHandler<EventArgs> ValueUpdated;

        public abstract bool IsFixed { get; }

        public double Altitude
        {
            get { return (double)GetValue(AltitudeProperty); }
            set { SetValue(AltitudeProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public double AngleOfView
        {
            get { return (double)GetValue(AngleOfViewProperty); }
            set { SetValue(AngleOfViewProperty, value); }
        }

        public double Distance
        {
            get
            {
                return (double)GetValue(DistanceProperty);
            }

            set
            {
                // Example: with MaxDistance 200, assigning 350 stores 200. Coercion then raises
                // values of zero or below to 0.000001.
                if (value > MaxDistance)
                {
                    value = MaxDistance;
                }

                SetValue(DistanceProperty, value);
            }
        }

        public Visual FieldOfView
        {
            get { return (Visual)GetValue(FieldOfViewProperty); }
            internal set { SetValue(FieldOfViewProperty, value); }
        }

        public bool ComputeFieldOfView
        {
            get { return (bool)GetValue(ComputeFieldOfViewProperty); }
            set { SetValue(ComputeFieldOfViewProperty, value); }
        }

        public bool BlindSpotDetectionEnabled
        {
            get { return (bool)GetValue(BlindSpotDetectionEnabledProperty); }
            set { SetValue(BlindSpotDetectionEnabledProperty, value); }
        }

        public double HardwareOffset { get; set; }

        public bool IsReversed { get; set; }

        public double MaxDistance
        {
            get
            {
                return (double)GetValue(MaxDistanceProperty);
            }

            set
            {
                // Example: assigning 800 stores 500.
                if (value > MaxDistanceLimitInMeters)
                {
                    value = MaxDistanceLimitInMeters;
                }

                SetValue(MaxDistanceProperty, value);
            }
        }

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public double Pan { get; set; }

        public bool ShowFieldOfView
        {
            get { return (bool)GetValue(ShowFieldOfViewProperty); }
            set { SetValue(ShowFieldOfViewProperty, value); }
        }

        /// <summary>
        /// Returns null, so this base declares no entity types; ParkingZone overrides this with a
        /// list.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes => null;

        /// <inheritdoc />
        protected override bool EnableMouseInputs => base.EnableMouseInputs || ComputeFieldOfView;

        public double Tilt { get; set; }

        public override Guid Type => Guid.Empty;

        public double Zoom { get; set; }

        /// <summary>
        /// Gets a value indicating whether the mouse is directly over the adorner.
        /// </summary>
        public bool IsMouseOverAdorner => m_fovAdorner?.IsMouseDirectlyOver ?? false;

        protected FieldOfViewMapItem()
        {
        }

        protected FieldOfViewMapItem(Guid entityId)
            : base(entityId)
        {
        }

        protected FieldOfViewMapItem(MOEntity entity, bool signalReadyOnLoad)
            : base(entity, signalReadyOnLoad)
        {
        }

        /// <summary>
        /// MaxDistance is assigned before Distance so that Distance is clamped against the loaded
        /// maximum rather than the default 100. Example: a stored Distance of 150 with MaxDistance
        /// 200 keeps 150; in the reverse order it would be cut to 100. Assigning ShowFieldOfView
        /// may create the adorner.
        /// </summary>
        protected FieldOfViewMapItem(MOFieldOfViewEntity fieldOfViewEntity)
            : base(fieldOfViewEntity, false)
        {
            Altitude = fieldOfViewEntity.Altitude;
            Angle = fieldOfViewEntity.Angle;
            AngleOfView = fieldOfViewEntity.AngleOfView;
            MaxDistance = fieldOfViewEntity.MaxDistance;
            Distance = fieldOfViewEntity.Distance;
            IsReversed = fieldOfViewEntity.IsReversed;
            Pan = fieldOfViewEntity.Pan;
            Offset = fieldOfViewEntity.Offset;
            HardwareOffset = fieldOfViewEntity.HardwareOffset;
            ShowFieldOfView = fieldOfViewEntity.ShowFieldOfView;
            Tilt = fieldOfViewEntity.Tilt;
            Zoom = fieldOfViewEntity.Zoom;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first; then the adorner is disposed and the ViewChanged handler
            // added in OnIsOnlineChanged is removed.
            base.Dispose(disposing);

            if (disposing)
            {
                if (m_fovAdorner != null)
                {
                    m_fovAdorner.Dispose();
                    m_fovAdorner = null;
                }

                if (MapEngine != null)
                {
                    // Removal works with a new delegate because delegates compare equal when they
                    // share the same target and method.
                    MapEngine.ViewChanged -= new EventHandler(OnMapEngineViewChanged);
                }
            }
        }

        /// <summary>
        /// Each static property-changed callback only forwards to the matching instance method when
        /// the object is a FieldOfViewMapItem.
        /// </summary>
        private static void OnPropertyAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnAngleChanged();
            }
        }

        private static void OnComputeFieldOfViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnComputeFieldOfViewChanged();
            }
        }

        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnOffsetChanged();
            }
        }

        /// <summary>
        /// The offset sets the adorner's drawing angle before the redraw, so the sector is drawn in
        /// its new direction.
        /// </summary>
        private void OnOffsetChanged()
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.Angle = Offset;
                m_fovAdorner.UpdateFieldOfView(null);
            }

            ValueUpdated?.Invoke(this, new EventArgs());
        }

        private static void OnPropertyAngleOfViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnAngleOfViewChanged();
            }
        }

        private static void OnPropertyDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnDistanceChanged();
            }
        }

        private static void OnPropertyMaxDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FieldOfViewMapItem)?.OnMaxDistanceChanged();
        }

        private static void OnAltitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnAltitudeChanged();
            }
        }

        private static void OnPropertyShowFieldOfViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnShowFieldOfViewChanged();
            }
        }

        private static void OnPropertyBlindSpotDetectionEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldOfViewMapItem fieldOfViewMapItem)
            {
                fieldOfViewMapItem.OnBlindSpotDetectionEnabledChanged();
            }
        }

        /// <inheritdoc />
        protected override void OnLatitudeChanged()
        {
            // The adorner has its own canvas position, so it must follow every latitude or
            // longitude change.
            base.OnLatitudeChanged();
            RepositionFieldOfView();
        }

        /// <inheritdoc />
        protected override void OnLongitudeChanged()
        {
            base.OnLongitudeChanged();
            RepositionFieldOfView();
        }

        /// <summary>
        /// An adorner created before the template was applied gets its map engine here, because
        /// EnsureAdornerIsCreated only sets the engine once m_templateApplied is true.
        /// OnIsOnlineChanged is run again to settle ShowFieldOfView and hook ViewChanged.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (m_fovAdorner != null)
            {
                m_fovAdorner.SetMapEngine(MapEngine);
            }

            OnIsOnlineChanged(IsOnline);
        }

        /// <inheritdoc />
        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();
            SelectAdorners(IsSelected);
        }

        private void OnAngleChanged()
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfView(null);
            }

            ValueUpdated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Pan is copied into HardwareOffset only when computing has just turned off and
        /// ApplyNewOffset deferred the copy.
        /// </summary>
        private void OnComputeFieldOfViewChanged()
        {
            if (!ComputeFieldOfView && m_isHardwareOffsetUpdatePending)
            {
                HardwareOffset = Pan;
                m_isHardwareOffsetUpdatePending = false;
            }

            if (m_fovAdorner != null)
            {
                m_fovAdorner.ComputeFieldOfView = ComputeFieldOfView;
            }
        }

        private void OnAltitudeChanged()
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfView(null);
            }

            ValueUpdated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// ComputeFieldOfView follows the blind-spot setting, so turning blind-spot detection off
        /// also applies a pending HardwareOffset.
        /// </summary>
        private void OnBlindSpotDetectionEnabledChanged()
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.BlindSpotDetectionEnabled = BlindSpotDetectionEnabled;
            }

            ComputeFieldOfView = BlindSpotDetectionEnabled;
        }

        private void OnAngleOfViewChanged()
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfView(null);
            }

            ValueUpdated?.Invoke(this, new EventArgs());
        }

        private void OnDistanceChanged()
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfView(null);
            }

            ValueUpdated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Example: with Distance 150, setting MaxDistance to 120 sets Distance to 120. That
        /// assignment redraws and raises ValueUpdated on its own, before the redraw and event
        /// below.
        /// </summary>
        private void OnMaxDistanceChanged()
        {
            if (Distance > MaxDistance)
            {
                Distance = MaxDistance;
            }

            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfView(null);
            }

            ValueUpdated?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Creates the adorner only when none exists and the field of view is being shown. The
        /// layer manager comes from either an EditorCanvas or a MapHost; with neither, the adorner
        /// exists but is not added to a layer. EnsureAdornerIsCreated leaves the adorner null
        /// without a Workspace, hence the second null check.
        /// </summary>
        private void OnShowFieldOfViewChanged()
        {
            if (m_fovAdorner == null && ShowFieldOfView)
            {
                MapLayerManager layersManager = null;
                if (MapInstance is EditorCanvas ec)
                {
                    layersManager = ec.LayersManager;
                }
                else if (MapInstance is MapHost host)
                {
                    layersManager = host.LayerManager as MapLayerManager;
                }

                EnsureAdornerIsCreated();
                if (m_fovAdorner != null && layersManager != null)
                {
                    layersManager.AddObject(m_fovAdorner, m_fovAdorner.LayerId);
                }

                // Brings the new adorner's selection state in line with the item.
                SelectAdorners(IsSelected);

                UpdateFieldOfViewVisibility();
            }
            else
            {
                // Hiding detaches the adorner from its layer, hides it, and drops the reference
                // without disposing it; a later show builds a new one.
                if (m_fovAdorner != null && !ShowFieldOfView)
                {
                    MapLayerManager layersManager = null;
                    if (MapInstance is EditorCanvas ec)
                    {
                        layersManager = ec.LayersManager;
                    }
                    else if (MapInstance is MapHost host)
                    {
                        layersManager = host.LayerManager as MapLayerManager;
                    }

                    layersManager?.RemoveObject(m_fovAdorner, m_fovAdorner.LayerId);

                    UpdateFieldOfViewVisibility();
                    m_fovAdorner = null;
                }
            }
        }

        /// <summary>
        /// The sector depends on the item's size, so any resize redraws it.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfView(null);
            }
        }

        /// <inheritdoc />
        public override void ApplyVisibility()
        {
            base.ApplyVisibility();

            // When the item becomes visible, any redraw still queued is cancelled. A work item is
            // then queued with a delay argument of 500, and it schedules the redraw and visibility
            // update at ApplicationIdle priority. When hidden, only the visibility update runs at
            // idle priority.
            if (IsVisible)
            {
                m_FoVUpdateCancellationTokenSource?.Cancel(false);

                Threading.GlobalWorkScheduler.QueueWorkItem(() =>
                {
                    // The token source is created inside the queued work item, so Cancel above
                    // reaches only a redraw already handed to the dispatcher.
                    m_FoVUpdateCancellationTokenSource = new CancellationTokenSource();
                    Dispatcher.InvokeAsync(() => { UpdateFieldOfView(); UpdateFieldOfViewVisibility(); }, System.Windows.Threading.DispatcherPriority.ApplicationIdle, m_FoVUpdateCancellationTokenSource.Token);
                }, 500);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(UpdateFieldOfViewVisibility), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            // Base prefetch queries come first. A MultiEntityCounts query for this entity is added
            // only when the stored map object shows its field of view.
            List<PrefetchQueryData> prefetchQueryDataList = new List<PrefetchQueryData>();

            base.Prefetch().ForEach(prefetchQueryDataList.Add);

            if (MapObject is MOFieldOfViewEntity moEntity && moEntity.ShowFieldOfView)
            {
                prefetchQueryDataList.Add(new PrefetchQueryData(EntityId, ValidFlags.MultiEntityCounts));
            }

            return prefetchQueryDataList;
        }

        /// <summary>
        /// Offset takes effect at once. HardwareOffset takes the current Pan now unless
        /// ComputeFieldOfView is on; in that case the copy waits for that flag to turn off or for
        /// FillMapObject.
        /// </summary>
        public void ApplyNewOffset(double offset)
        {
            Offset = offset;

            if (!ComputeFieldOfView)
            {
                HardwareOffset = Pan;
            }
            else
            {
                m_isHardwareOffsetUpdatePending = true;
            }
        }

        /// <summary>
        /// Calling this may create the adorner as a side effect. The list is empty when the field
        /// of view is hidden or no Workspace exists.
        /// </summary>
        public IList<IMapObjectViewChild> GetChildren()
        {
            List<IMapObjectViewChild> children = new List<IMapObjectViewChild>();

            if (ShowFieldOfView)
            {
                EnsureAdornerIsCreated();

                if (m_fovAdorner != null)
                {
                    children.Add(m_fovAdorner);
                }
            }

            return children;
        }

        /// <summary>
        /// Switches the entity the adorner draws for and forces a repaint, without moving the
        /// adorner.
        /// </summary>
        public void UpdateFieldOfView(Guid oldEntityId, Guid newEntityId)
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.UpdateFieldOfViewEntity(oldEntityId, newEntityId);
                m_fovAdorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// The adorner is moved first so the redraw uses the current position.
        /// </summary>
        public void UpdateFieldOfView()
        {
            RepositionFieldOfView();
            m_fovAdorner?.UpdateFieldOfView(null);
        }

        public override void Reposition(IMapEngine mapEngine)
        {
            base.Reposition(mapEngine);
            RepositionFieldOfView();
        }

        public override void SelectAdorners(bool adornersSelected)
        {
            if (m_fovAdorner != null)
            {
                m_fovAdorner.IsSelected = adornersSelected;
            }
        }

        public override void SetPosition(IMapEngine mapEngine, PointCollection points)
        {
            base.SetPosition(mapEngine, points);
            RepositionFieldOfView();
        }

        /// <summary>
        /// For an offline entity that is not federated, the field of view is hidden and the method
        /// returns early, skipping the ViewChanged hook. The lookup is skipped in designer mode or
        /// with an empty id. Otherwise ShowFieldOfView is restored from the stored entity and
        /// ViewChanged is hooked; each call replaces any handler added by an earlier call.
        /// </summary>
        protected override void OnIsOnlineChanged(bool newValue)
        {
            base.OnIsOnlineChanged(newValue);

            if (!newValue && !IsInDesignerMode && EntityId != Guid.Empty)
            {
                var entityToken = Proxy.EntityManager.GetEntity<IBOEntity>(EntityId);
                if (!entityToken.IsFederated)
                {
                    ShowFieldOfView = false;
                    return;
                }
            }

            var fieldOfViewEntity = MapObject as MOFieldOfViewEntity;
            if (fieldOfViewEntity != null)
            {
                ShowFieldOfView = fieldOfViewEntity.ShowFieldOfView;
            }

            if (MapEngine != null)
            {
                MapEngine.ViewChanged -= new EventHandler(OnMapEngineViewChanged);
                MapEngine.ViewChanged += new EventHandler(OnMapEngineViewChanged);
            }
        }

        /// <summary>
        /// Reloads every value after the base update, in the same order as the constructor so
        /// Distance is clamped against the new MaxDistance.
        /// </summary>
        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);

            if (MapObject is MOFieldOfViewEntity fieldOfViewEntity)
            {
                Altitude = fieldOfViewEntity.Altitude;
                Angle = fieldOfViewEntity.Angle;
                AngleOfView = fieldOfViewEntity.AngleOfView;
                MaxDistance = fieldOfViewEntity.MaxDistance;
                Distance = fieldOfViewEntity.Distance;
                IsReversed = fieldOfViewEntity.IsReversed;
                Pan = fieldOfViewEntity.Pan;
                Offset = fieldOfViewEntity.Offset;
                HardwareOffset = fieldOfViewEntity.HardwareOffset;
                ShowFieldOfView = fieldOfViewEntity.ShowFieldOfView;
                Tilt = fieldOfViewEntity.Tilt;
                Zoom = fieldOfViewEntity.Zoom;
            }
        }

        protected override IMapObject CreateMapObject()
        {
            return null;
        }

        protected override void FillMapObject(IMapObject obj)
        {
            base.FillMapObject(obj);

            // A deferred HardwareOffset is applied before copying, so the saved object holds the
            // current Pan.
            if (m_isHardwareOffsetUpdatePending)
            {
                HardwareOffset = Pan;
                m_isHardwareOffsetUpdatePending = false;
            }

            if (obj is MOFieldOfViewEntity fieldOfViewObject)
            {
                fieldOfViewObject.Altitude = Altitude;
                fieldOfViewObject.Angle = Angle;
                fieldOfViewObject.AngleOfView = AngleOfView;
                fieldOfViewObject.Distance = Distance;
                fieldOfViewObject.HardwareOffset = HardwareOffset;
                fieldOfViewObject.IsReversed = IsReversed;
                fieldOfViewObject.MaxDistance = MaxDistance;
                fieldOfViewObject.Pan = Pan;
                fieldOfViewObject.Offset = Offset;
                fieldOfViewObject.ShowFieldOfView = ShowFieldOfView;
                fieldOfViewObject.Tilt = Tilt;
                fieldOfViewObject.Zoom = Zoom;
            }
        }

        /// <summary>
        /// MaxDistance 200 is set before Distance 100 so the distance fits under the cap. These
        /// assignments go through coercion and change callbacks, raising ValueUpdated.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            MaxDistance = 200;
            Distance = 100;
            AngleOfView = 45;
            Altitude = 3;
            Angle = 0;
            Offset = 75;
            Tilt = 1;
            Zoom = 1;

            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }

        /// <summary>
        /// Any map pan or zoom calls the adorner's visibility update with false.
        /// </summary>
        private void OnMapEngineViewChanged(object sender, EventArgs eventArgs)
        {
            m_fovAdorner?.UpdateFieldOfViewVisibility(false);
        }

        protected override void OnLoaded()
        {
            // The blind-spot flag follows the map instance's own property of the same name, so it
            // is bound here once the item is loaded.
            base.OnLoaded();

            // Binding does not work in dependency property changed handlers, so we create the binding here.
            SetBinding(BlindSpotDetectionEnabledProperty, new System.Windows.Data.Binding
            {
                Source = MapInstance,
                Mode = System.Windows.Data.BindingMode.OneWay,
                Path = new PropertyPath(nameof(BlindSpotDetectionEnabled)),
                ValidatesOnDataErrors = true
            });
        }

        /// <summary>
        /// Examples: 400 gives 359.99, 180 gives 179.99, -5 gives 0, and 90 stays 90.
        /// </summary>
        private static object CoerceAngleOfViewProperty(DependencyObject d, object baseValue)
        {
            var value = Convert.ToDouble(baseValue);
            if (value >= 360)
            {
                return 359.99;
            }

            if (value == 180)
            {
                return 179.99;
            }

            if (value < 0)
            {
                return 0.0d;
            }

            return value;
        }

        /// <summary>
        /// Examples: 0.5 gives 359.99, 370 gives 10, and 90 stays 90. A whole multiple of 360 such
        /// as 720 gives 0, below the usual lower bound of 1.
        /// </summary>
        private static object CoerceAngleProperty(DependencyObject d, object baseValue)
        {
            double realValue = Convert.ToDouble(baseValue);

            if (realValue < 1)
            {
                realValue = 359.99;
            }

            return realValue % 360;
        }

        /// <summary>
        /// Example: 0 or -3 becomes 0.000001, so the sector never has zero or negative reach.
        /// </summary>
        private static object CoerceDistanceProperty(DependencyObject d, object baseValue)
        {
            var value = Convert.ToDouble(baseValue);
            if (value <= 0)
            {
                return 0.000001;
            }

            return value;
        }

        private void CreateIsSelectedBinding()
        {
        }

        /// <summary>
        /// Does nothing without a Workspace or when an adorner already exists. The new adorner
        /// copies the blind-spot and compute flags and gets the map engine only after the template
        /// is applied. It takes the item's position and z-index so it lines up with the item.
        /// </summary>
        private void EnsureAdornerIsCreated()
        {
            if (m_fovAdorner == null && Workspace != null)
            {
                m_fovAdorner = new FieldOfViewAdorner(this, Workspace);
                m_fovAdorner.BlindSpotDetectionEnabled = BlindSpotDetectionEnabled;
                m_fovAdorner.ComputeFieldOfView = ComputeFieldOfView;

                UpdateFieldOfViewVisibility();

                CreateIsSelectedBinding();

                if (m_templateApplied)
                {
                    m_fovAdorner.SetMapEngine(MapEngine);
                }

                RepositionFieldOfView();
                Panel.SetZIndex(m_fovAdorner, Panel.GetZIndex(this));
            }
        }

        /// <summary>
        /// The adorner shares the item's canvas Top and Left, so this is called after every move,
        /// position set and reposition.
        /// </summary>
        private void RepositionFieldOfView()
        {
            if (m_fovAdorner != null)
            {
                Canvas.SetTop(m_fovAdorner, Canvas.GetTop(this));
                Canvas.SetLeft(m_fovAdorner, Canvas.GetLeft(this));
            }
        }

        /// <summary>
        /// The sector is shown only when the item is visible and ShowFieldOfView is on.
        /// </summary>
        private void UpdateFieldOfViewVisibility()
        {
            m_fovAdorner?.UpdateFieldOfViewVisibility(IsVisible && ShowFieldOfView);
        }
    }
}
