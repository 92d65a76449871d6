/*
 * Base of the views of map objects: a templated control placed on the map at its map object's
 * position. The item reads and writes its position through the map object, refreshes itself when
 * the map object is invalidated, shows or hides itself from its state (clustered, not displayed),
 * and takes live events (fields of an event or alarm) that concern the entity its map object links
 * to. Subclasses supply the map object type (CreateMapObject), their layer and type ids, and the
 * click, event and context-menu handling they add.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Routables.Events;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class MapItem : Control, IMapObjectView, IDisposable
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(MapItem), new PropertyMetadata(false, OnPropertyIsSelectedChanged));

        protected IMapObject m_mapObject;

        private bool m_isDisposed;

        /// <summary>
        /// True once the item's template is applied.
        /// </summary>
        protected bool m_templateApplied;

        protected MapItem()
            : this(null, true)
        {
        }

        protected MapItem(MapObject mapObject, bool signalReadyOnLoad = true)
        {
            m_mapObject = (IMapObject)mapObject ?? CreateMapObject();
            SignalReadyOnLoad = signalReadyOnLoad;
            if (m_mapObject != null)
            {
                m_mapObject.Invalidated += OnMapObjectInvalidated;
            }
            Loaded += (sender, e) => OnLoaded();
            Init();
        }

        /// <summary>
        /// Raised once the item is loaded on the map, when it was created to signal it.
        /// </summary>
        public event EventHandler Ready;

        public IMapObject MapObject => m_mapObject;

        public Guid UniqueId => m_mapObject.Guid;

        public Guid Id => m_mapObject.Guid;

        /// <summary>
        /// The engine that placed the item, or null before it is placed.
        /// </summary>
        public IMapEngine MapEngine { get; private set; }

        /// <summary>
        /// The pixel rectangle where the engine last placed the item (Rect.Empty before it is placed).
        /// </summary>
        public Rect DesiredPosition { get; private set; } = Rect.Empty;

        /// <summary>
        /// True while the entity of the item runs (is not offline); OnIsOnlineChanged follows each change.
        /// </summary>
        public bool IsOnline { get; private set; } = true;

        /// <summary>
        /// True while the mouse is over the shape the item draws (a shape item's own context menu then opens).
        /// </summary>
        public virtual bool IsMouseOverShape => false;

        public abstract Guid Type { get; }

        public virtual Guid LayerId => m_mapObject.LayerId;

        public bool SignalReadyOnLoad { get; }

        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        public IMapInstance MapInstance { get; private set; }

        public IMapHost MapHost => MapInstance as IMapHost;

        public bool IsInDesignerMode { get; set; }

        public bool IsClustered { get; set; }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsEvent { get; set; }

        /// <summary>
        /// The ellipse of the template that shows the item is selected, when the template has one.
        /// </summary>
        protected System.Windows.Shapes.Ellipse EllipseSelection { get; set; }

        public double Latitude
        {
            get { return m_mapObject.Latitude; }
            set
            {
                m_mapObject.Latitude = value;
                OnLatitudeChanged();
            }
        }

        public double Longitude
        {
            get { return m_mapObject.Longitude; }
            set
            {
                m_mapObject.Longitude = value;
                OnLongitudeChanged();
            }
        }

        public double RelativeHeight
        {
            get { return m_mapObject.RelativeHeight; }
            set { m_mapObject.RelativeHeight = value; }
        }

        public double RelativeWidth
        {
            get { return m_mapObject.RelativeWidth; }
            set { m_mapObject.RelativeWidth = value; }
        }

        public Coordinate Location => new Coordinate(Latitude, Longitude);

        /// <summary>
        /// True when the item's position lies in the area the map shows, or when the item is on no map yet.
        /// </summary>
        public bool InViewArea => MapInstance == null || MapInstance.ViewArea.Contains(Latitude, Longitude);

        public virtual bool IsSelectable => true;

        public virtual bool CanEdit => true;

        public virtual bool UseDefaultBounds => true;

        public string ToolTipText
        {
            get { return ToolTip as string; }
            set { ToolTip = string.IsNullOrEmpty(value) ? null : value; }
        }

        /// <summary>
        /// Whether the item handles its own clicks (HandleSingleClick, HandleDoubleClick).
        /// </summary>
        protected virtual bool EnableMouseInputs => false;

        public virtual void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            Workspace = workspace;
            MapInstance = mapInstance;
            m_mapObject.Initialize(workspace?.Proxy);
            UpdateIsOnline();
        }

        /// <summary>
        /// Places the item at the pixel of its location: centred on it, or over the extent of its relative size when it
        /// has one.
        /// </summary>
        public virtual void Reposition(IMapEngine mapEngine)
        {
            MapEngine = mapEngine;
            if (mapEngine == null)
            {
                return;
            }
            Rect position;
            if (RelativeWidth > 0 && RelativeHeight > 0)
            {
                Point? topLeft = mapEngine.CoordinateToPixel(new Coordinate(Latitude + RelativeHeight / 2, Longitude - RelativeWidth / 2));
                Point? bottomRight = mapEngine.CoordinateToPixel(new Coordinate(Latitude - RelativeHeight / 2, Longitude + RelativeWidth / 2));
                if (!topLeft.HasValue || !bottomRight.HasValue)
                {
                    return;
                }
                position = new Rect(topLeft.Value, bottomRight.Value);
                Width = position.Width;
                Height = position.Height;
            }
            else
            {
                Point? pixel = mapEngine.CoordinateToPixel(Location);
                if (!pixel.HasValue)
                {
                    return;
                }
                double width = ActualWidth > 0 ? ActualWidth : (double.IsNaN(Width) ? 0 : Width);
                double height = ActualHeight > 0 ? ActualHeight : (double.IsNaN(Height) ? 0 : Height);
                position = new Rect(pixel.Value.X - width / 2, pixel.Value.Y - height / 2, width, height);
            }
            DesiredPosition = position;
            Canvas.SetLeft(this, position.X);
            Canvas.SetTop(this, position.Y);
        }

        /// <summary>
        /// Takes the location and relative size of the pixel points drawn by the user, then places the item there.
        /// </summary>
        public virtual void SetPosition(IMapEngine mapEngine, PointCollection points)
        {
            MapsHelper.SetPosition(this, points, mapEngine);
            Reposition(mapEngine);
        }

        /// <summary>
        /// Selects the adorners the item draws beside itself (none by default).
        /// </summary>
        public virtual void SelectAdorners(bool adornersSelected)
        {
        }

        /// <summary>
        /// Refreshes what changed in the map object.
        /// </summary>
        public void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            OnInvalidated(flags, isLocalUpdate);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_templateApplied = true;
        }

        public virtual Rect GetBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), ActualWidth, ActualHeight);
        }

        public virtual void ApplyVisibility()
        {
            Visibility = IsClustered ? Visibility.Collapsed : Visibility.Visible;
        }

        public virtual bool IsUpdateRequired(EventUpdateData updateData)
        {
            return updateData != null && m_mapObject.Link.HasValue && updateData.EntityGuid == m_mapObject.Link.Value;
        }

        public virtual void Update(EventUpdateData updateData)
        {
            ApplyVisibility();
        }

        /// <summary>
        /// Follows the running state of the entity the item shows.
        /// </summary>
        protected void UpdateIsOnline()
        {
            if (Proxy != null && m_mapObject.Link.HasValue)
            {
                var entity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(m_mapObject.Link.Value);
                if (entity != null)
                {
                    SetIsOnline(entity.RunningState != Lantedor.Synergis.Common.Enumerations.RunningState.NotRunning && entity.RunningState != Lantedor.Synergis.Common.Enumerations.RunningState.Unreachable);
                }
            }
        }

        public virtual IEnumerable<PrefetchQueryData> Prefetch()
        {
            return m_mapObject.Prefetch();
        }

        public virtual IEnumerable<PrefetchQueryData> PrefetchExtended(IDatastoreProxy proxy)
        {
            return Prefetch();
        }

        /// <summary>
        /// Whether the fields of an event concern the item: the event's source is the entity its map object links to.
        /// </summary>
        public virtual bool SupportsEvent(FieldsCollection fields)
        {
            return fields != null && m_mapObject.Link.HasValue && fields.GetValueOrDefault<Guid>("SourceEntityGuid") == m_mapObject.Link.Value;
        }

        /// <summary>
        /// Shows the fields of an event on the item; returns whether they were taken.
        /// </summary>
        public virtual bool ProcessEvent(FieldsCollection fields)
        {
            m_mapObject.Fields = fields;
            return fields != null;
        }

        public virtual void ClearFields(FieldsCollection fields)
        {
            m_mapObject.Fields = null;
        }

        /// <summary>
        /// Closes the item's tile bubble on its map host.
        /// </summary>
        public virtual void HideTile(bool shouldKeepBubblesOpen = false)
        {
            MapHost?.HideTile(this, shouldKeepBubblesOpen);
        }

        /// <summary>
        /// Stops showing the event or alarm the item shows.
        /// </summary>
        public void HideAllNotification()
        {
            ClearFields(m_mapObject.Fields);
        }

        /// <summary>
        /// Closes the notification bubble of the item on its map host.
        /// </summary>
        public void HideNotification()
        {
            MapHost?.HideNotification(this);
        }

        /// <summary>
        /// Stops showing an alarm on the item: its alarm fields are cleared and an item that tracks an alarm state
        /// goes back to inactive.
        /// </summary>
        public void DeactivateAlarm()
        {
            ClearFields(m_mapObject.Fields);
            var alarmSupport = this as IAlarmSupport;
            if (alarmSupport != null)
            {
                alarmSupport.AlarmState = Lantedor.Synergis.Common.Enumerations.AlarmState.Inactive;
            }
        }

        /// <summary>
        /// The entries the item adds to its context menu.
        /// </summary>
        protected internal virtual IList<Control> AppendContextMenuItems()
        {
            return new List<Control>();
        }

        protected abstract IMapObject CreateMapObject();

        /// <summary>
        /// Gives the item its default values; runs once, when the item is made.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Tells whether the entity of the item runs; OnIsOnlineChanged follows each change.
        /// </summary>
        protected void SetIsOnline(bool isOnline)
        {
            if (IsOnline != isOnline)
            {
                IsOnline = isOnline;
                OnIsOnlineChanged(isOnline);
            }
        }

        protected virtual void OnIsOnlineChanged(bool newValue)
        {
        }

        /// <summary>
        /// Writes the item's placement and link into a map object (its own before it is saved, or a copy).
        /// </summary>
        protected virtual void FillMapObject(IMapObject obj)
        {
            obj.Latitude = Latitude;
            obj.Longitude = Longitude;
            obj.RelativeWidth = RelativeWidth;
            obj.RelativeHeight = RelativeHeight;
            obj.Rotation = m_mapObject.Rotation;
            obj.Scale = m_mapObject.Scale;
            obj.ZIndex = Panel.GetZIndex(this);
            obj.Link = m_mapObject.Link;
        }

        protected virtual bool HandleSingleClick()
        {
            return false;
        }

        /// <summary>
        /// A double click shows what the item stands for (see Display).
        /// </summary>
        protected virtual bool HandleDoubleClick()
        {
            return Display();
        }

        /// <summary>
        /// Shows the entity the item links to in the map host's tiles; false when there is nothing to show.
        /// </summary>
        protected virtual bool Display()
        {
            if (MapHost == null || !m_mapObject.Link.HasValue || m_mapObject.Link.Value == Guid.Empty)
            {
                return false;
            }
            MapHost.DisplayEntities(new List<Guid> { m_mapObject.Link.Value });
            return true;
        }

        /// <summary>
        /// Shows the selection ellipse while the item is selected.
        /// </summary>
        protected virtual void OnIsSelectedChanged()
        {
            if (EllipseSelection != null)
            {
                EllipseSelection.Visibility = IsSelected ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private static void OnPropertyIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MapItem)?.OnIsSelectedChanged();
        }

        protected virtual void OnLatitudeChanged()
        {
        }

        protected virtual void OnLongitudeChanged()
        {
        }

        protected virtual void OnLoaded()
        {
            if (SignalReadyOnLoad)
            {
                Ready?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            ApplyVisibility();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (EnableMouseInputs && !e.Handled)
            {
                e.Handled = e.ClickCount > 1 ? HandleDoubleClick() : HandleSingleClick();
            }
        }

        private void OnMapObjectInvalidated(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                OnInvalidated(MapObjectValidFlags.All, false);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => OnInvalidated(MapObjectValidFlags.All, false)));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed && disposing)
            {
                m_mapObject.Invalidated -= OnMapObjectInvalidated;
                m_isDisposed = true;
            }
        }
    }
}
