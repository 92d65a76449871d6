/*
 * Builds and caches on-screen views for map objects, and queries the objects inside the visible
 * area. It also brings alarms and related entities into view, restores a saved view, handles click
 * and lasso selection, and connects the map canvas, engine, proxy, bubble manager and layer events
 * to handlers. Query reads the view area from the engine and starts an asynchronous query whose
 * completion handler receives the result, and CreateViews keeps one view per object Guid in
 * m_views under a lock before starting a prefetch for the new views. Each Subscribe method has an
 * Unsubscribe twin that removes exactly the same handlers, so the two should be called in pairs on
 * the same instances.
 */
namespace Lantedor.Platform.Maps.Controls
{
    using Lantedor.Geometry;
    using Lantedor.Mapping.Interface;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Platform.Maps.Items;
    using Lantedor.Platform.Maps.Logic.SmartClick;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Platform.Windows.Controls.Maps;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
    using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
    using Lantedor.Mapping.Layers;

    /// <summary>
    /// Interaction logic for MapHost.xaml
    /// </summary>
    public partial class MapHost
    {
        #region Methods

        /// <summary>
        /// Merges objects into m_mapObjects keyed by Guid. The first object registered for a Guid
        /// is kept and later duplicates are dropped, not swapped in. The lock keeps the check and
        /// the add together against other code that locks the same dictionary.
        /// </summary>
        private void AddMapObjectsToList( IList<Lantedor.Platform.Interfaces.Maps.IMapObject> mapObjects )
        {
            lock( m_mapObjects )
            {
                foreach( Lantedor.Platform.Interfaces.Maps.IMapObject mapObject in mapObjects )
                {
                    if( !m_mapObjects.ContainsKey( mapObject.Guid ) )
                    {
                        m_mapObjects.Add( mapObject.Guid, mapObject );
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies m_previousView only when its center lies inside the map's own extent;
        /// otherwise the saved view is dropped without any notice.
        /// </summary>
        private void ApplyPreviousView( IBOMap map )
        {
            // Cleared first so that only the not-yet-loaded branch below can ask for another
            // attempt when the map finishes loading.
            m_applyPreviousViewOnLoaded = false;

            // No view to apply? Nothing to do
            if( m_previousView == null )
            {
                return;
            }

            // Starts true, so when neither branch below applies (no valid georeference and not the
            // engine type tested in the else-if) the saved view is applied without any bounds
            // check.
            bool shouldApplyView = true;
            if( map.GeoReference != null && map.GeoReference.IsValid && MapEngine != null )
            {
                Point? coordinate = MapEngine.CoordinateToPixel( m_previousView.Center );

                if( coordinate.HasValue )
                {
                    Point point = coordinate.Value;
                    // Logical (0,0) and (1,1) are taken as opposite corners of the map in pixels,
                    // and the center must fall between them on both axes. For example, corners at
                    // (0,0) and (1024,768) accept a center at (500,300) but reject (1100,300).
                    Point upperLeft = MapEngine.LogicalToPixel( new Point( 0, 0 ) );
                    Point bottomRight = MapEngine.LogicalToPixel( new Point( 1, 1 ) );

                    bool shouldApplyViewTemp = point.Y >= upperLeft.Y;
                    shouldApplyViewTemp &= point.Y <= bottomRight.Y;
                    shouldApplyViewTemp &= point.X >= upperLeft.X;
                    shouldApplyViewTemp &= point.X <= bottomRight.X;
                    shouldApplyView = shouldApplyViewTemp;
                }
                else
                {
                    // A center that cannot be converted to a pixel is treated as outside the map,
                    // so the view is not applied.
                    shouldApplyView = false;
                }
            }
            else if( MapEngine is IEsriEngine )
            {
                // The extent can't be read before the map loads, so the flag set here asks for
                // this method to run again once the map is loaded.
                if( !MapEngine.IsMapLoaded )
                {
                    m_applyPreviousViewOnLoaded = true;
                    shouldApplyView = false;
                }
                else
                {
                    Coordinate coord = m_previousView.Center;
                    LatLngRectangle rect = MapEngine.GetViewArea( false );

                    // Latitude decreases from top to bottom, so the center latitude must be at
                    // most the top-left one and at least the bottom-right one, and its longitude
                    // must lie between the left and right edges.
                    bool shouldApplyViewTemp = coord.Latitude <= rect.TopLeft.Latitude;
                    shouldApplyViewTemp &= coord.Latitude >= rect.BottomRight.Latitude;
                    shouldApplyViewTemp &= coord.Longitude >= rect.TopLeft.Longitude;
                    shouldApplyViewTemp &= coord.Longitude <= rect.BottomRight.Longitude;
                    shouldApplyView = shouldApplyViewTemp;
                }
            }

            if( shouldApplyView )
            {
                ApplyDefaultView( m_previousView );
            }
        }

        /// <summary>
        /// Creates views only for objects with no entry in m_views and asks the map service to
        /// build them all in one call. It then registers the new views and updates clusters, the
        /// monitoring filter, the prefetch and the fields of view. It always ends by stopping the
        /// refresh timer and clearing IsCalculatingItems, even when the canvas, service, map or
        /// engine is missing.
        /// </summary>
        private void CreateViews( IEnumerable<Lantedor.Platform.Interfaces.Maps.IMapObject> items )
        {
            if( m_geographicMapCanvas != null && m_mapService != null )
            {
                var map = GetMap();
                var mapEngine = m_geographicMapCanvas.MapEngine;

                if( map != null && mapEngine != null )
                {
                    var mapId = map.EntityGuid;

                    // tileAdded holds only the views newly registered by this call; it is later
                    // handed to the prefetch as both input and state.
                    var tileAdded = new List<IMapObjectView>();
                    var itemsToAdd = new List<Lantedor.Platform.Interfaces.Maps.IMapObject>();
                    var hasFieldOfViewChanged = false;

                    lock( m_views )
                    {
                        bool hasGenericIdentityItem = false;

                        foreach( Lantedor.Platform.Interfaces.Maps.IMapObject item in items )
                        {
                            Guid id = item.Guid;

                            // Don't recreate the views that already exist.
                            // - Not doing so would be OK, because ensures there will only ever be one view per object, and also saves time, but would lead to memory leaks if tiles remain open on the map.
                            if( !m_views.ContainsKey( id ) )
                            {
                                itemsToAdd.Add( item );

                                // We should notify only one time if we have a field of view
                                if( item is MOShape && hasFieldOfViewChanged == false )
                                {
                                    hasFieldOfViewChanged = true;
                                }
                            }
                        }

                        if( itemsToAdd.Count > 0 )
                        {
                            // The context carries the map's entity Guid and the mapping identifier
                            // derived from the current engine, so the service builds views for
                            // this map and engine.
                            Guid mappingId = MappingHelper.GetMappingIdentifier( mapEngine );
                            MapContext context = new MapContext( mapId, false, mappingId );

                            IList<IMapObjectView> views = m_mapService.CreateViews( itemsToAdd, context ); // This can be null if the model was deleted
                            if( views != null )
                            {
                                foreach( IMapObjectView view in views )
                                {
                                    Guid id = view.Id;

                                    // A returned view whose Id is already registered is not added
                                    // again, so the first view registered for an Id is kept. Its
                                    // cluster layers are still marked by the block below.
                                    if( !m_views.ContainsKey( id ) ) // Don't update the views that already exist. // Only maintain a cache which contains a map of IMapObjectView to IMapObject objects, so that we don't have to GetModel (which creates a new instance) so often.
                                    {
                                        tileAdded.Add( view );
                                        m_views.Add( id, view );

                                        if( view is IIdentityItem )
                                        {
                                            hasGenericIdentityItem = true;
                                        }
                                    }

                                    // Every item inside a cluster marks its own layer as having
                                    // content, so layers whose items are only shown clustered are
                                    // still reported to the layer manager.
                                    if( view is Cluster cluster && LayerManager is MapLayerManager layerManager )
                                    {
                                        cluster.Items.ForEach( item =>
                                        {
                                            layerManager.IndicateHasContent( item.LayerId );
                                        } );
                                    }
                                }
                            }
                        }

                        // Automatically update the monitoring entities filter
                        if( hasGenericIdentityItem )
                        {
                            // Called once per batch, not once per view, and only when a newly
                            // registered view implements IIdentityItem.
                            UpdateEntityMonitorFilter();
                        }
                        // Update the alarm propagation to cluster
                        foreach( var obj in itemsToAdd )
                        {
                            // Looks views up by object Guid, so an object is handled only when a
                            // view was registered under that Guid. Objects whose views were not
                            // returned are skipped.
                            if( m_views.TryGetValue( obj.Guid, out IMapObjectView view ) )
                            {
                                if( view is Cluster c )
                                {
                                    c.MonitorEvents = Monitoring.MonitorClusteredEntities;

                                    // Show an alarm if needed
                                    if( !c.HasAlarmNotification() && c.Fields != null )
                                    {
                                        DisplayNotificationTileContent( view, c.Fields );
                                    }
                                }
                            }
                        }
                    }

                    // The prefetch starts outside the lock and only when at least one view was
                    // newly registered.
                    if( tileAdded.Count > 0 )
                    {
                        MapsHelper.BeginPrefetch( m_proxy, tileAdded, OnPrefetchCompleted, tileAdded );
                    }

                    // Field of view has been added / removed
                    if( hasFieldOfViewChanged )
                    {
                        InvalidateFieldOfViews();
                    }
                }
            }

            // Only a running timer is reported, so a call made without starting it leaves the last
            // displayed time unchanged.
            if( m_calculateItemTime.IsRunning )
            {
                m_calculateItemTime.Stop();
                m_LastUpdateTime.Text = "Time to refresh items: " + m_calculateItemTime.Elapsed;
            }

            IsCalculatingItems = false;
        }

        /// <summary>
        /// Zooms on the alarm or a related entity when one is shown on the current map. Otherwise
        /// it finds an area containing one of them, either through the selection call or by taking
        /// the first match, and zooms there, switching maps if needed. A null alarm does nothing.
        /// </summary>
        private void FindAndZoomOnAlarm( IBOAlarm alarm, FieldsCollection fields, bool changeMapAutomatically )
        {
            if( alarm != null )
            {
                bool found = false;
                var mainMap = GetMap( MapId );

                //Find the first container with the attached entities. 
                //This part exists because 'FindAreaFromEntity' uses the AttachedEntities list and this list is not present in the alarm events. 
                //So, if map is not needed to be changed automatically, we want to have an attached entity list to find areas containing those entities. 
                //Another solution would be to keep 'AttachedEntities' list onto the map (I think we lose the 'attached location' reference if we change the map or refresh the entity).
                var mapEntityGuids = new List<Guid>() { alarm.EntityGuid };
                // The alarm source and the attached entities are added only when monitoring lists
                // this alarm as active; otherwise only the alarm entity itself is searched. For
                // example, an active alarm with source S and attachments A and B gives the list
                // [alarm, S, A, B], searched in that order.
                if( m_mapMonitoring != null && m_mapMonitoring.ActiveAlarms.Any( x => x.UniqueId.Equals( alarm.EntityGuid ) ) )
                {
                    if( fields != null )
                    {
                        Guid sourceGuid = fields.GetValueOrDefault<Guid>( "AlarmSourceGuid" );
                        if( sourceGuid != Guid.Empty )
                        {
                            mapEntityGuids.Add( sourceGuid );
                        }
                    }

                    mapEntityGuids.AddRange( alarm.AttachedEntities );
                }

                if( mainMap != null )
                {
                    foreach( Guid attachedEntity in mapEntityGuids )
                    {
                        // Matches map objects whose Link equals the Guid. The first Guid in list
                        // order that has a match on the current map is zoomed on, and the rest are
                        // ignored.
                        if( mainMap.MapObjects.FirstOrDefault( f => f.Link == attachedEntity ) != null )
                        {
                            ZoomOnEntity( attachedEntity, fields );
                            found = true;
                            break;
                        }
                    }
                }

                if( !found )
                {
                    //cleanup
                    if( m_mapService.IsEntitySelectionPopupOpen )
                    {
                        m_mapService.CloseEntitySelectionPopup();
                    }

                    // When the map may not change automatically, the choice is left to
                    // SelectAreaFromEntities; otherwise the first area found is taken. A null
                    // result ends the search without zooming.
                    var selectedMap = !changeMapAutomatically ?
                        m_mapService.SelectAreaFromEntities( mapEntityGuids ) :
                        m_mapService.GetAreasFromEntities( mapEntityGuids ).FirstOrDefault();

                    if( selectedMap != null )
                    {
                        // Process the camera bookmark action parameters
                        Guid entity = Guid.Empty;
                        // Picks the first Guid in list order that the chosen area contains, so the
                        // zoom target is an entity that is actually present there. If none
                        // matches, Guid.Empty is kept.
                        foreach( Guid guid in mapEntityGuids )
                        {
                            var containers = m_mapService.GetAreasFromEntity( guid );
                            if( containers.Any() && containers.FirstOrDefault( a => a.EntityGuid.Equals( selectedMap.EntityGuid ) ) != null )
                            {
                                entity = guid;
                                break;
                            }
                        }
                        // Recorded in both branches below, including when the map is about to
                        // change rather than being zoomed at once.
                        RequestedEntity = new KeyValuePair<Guid, FieldsCollection>( entity, fields );

                        // On the current map the zoom happens immediately; otherwise only MapId is
                        // changed, later, through the dispatcher.
                        if( MapId == selectedMap.EntityGuid )
                        {
                            ZoomOnEntity( entity, fields );
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke( new Action( () =>
                            {
                                // Note: this must be done in a dispatcher event or else the map will
                                // be wrongly zoomed when navigating between maps 
                                MapId = selectedMap.EntityGuid;
                            } ) );
                        }
                    }
                }
            }
        }

        // Handles changes of the BeginDrag event.
        private bool OnBeginDrag()
        {
            // Returns true when the shared CancelEventArgs ends with Cancel set. With no
            // subscribers the drag is never cancelled. All handlers share one args object, so a
            // later handler sees and can reset a Cancel set by an earlier one.
            bool cancel = false;

            if( BeginDrag != null )
            {
                CancelEventArgs e = new CancelEventArgs();
                BeginDrag( this, e );
                cancel = e.Cancel;
            }

            return cancel;
        }

        // Handles changes of the EndDrag event.
        private void OnEndDrag()
        {
            if( EndDrag != null )
            {
                EndDrag( this, EventArgs.Empty );
            }
        }

        private void OnSmartClickEnabledChanged()
        {
            // Smart-click mode simply follows the toggle, so turning the toggle off also leaves
            // smart-click mode.
            IsInSmartClickMode = SmartClickToggleEnabled;
        }

        private void OnDisplayedTileStateChanged()
        {
            if( DisplayedTileStateChanged != null )
            {
                DisplayedTileStateChanged( this, EventArgs.Empty );
            }
        }

        private void OnViewAreaChanged()
        {
            // This is required. Will force an update of the DP. When typing too fast in the text box it will manage to effectively stop propagating our callbacks
            m_viewArea = ViewArea;

            if( MapEngine != null )
            {
                // A zoom change is detected by comparing with the stored m_zoomLevel, so
                // OnZoomChanged runs only when the level actually differs from the last one seen
                // here.
                double level = MapEngine.GetZoomLevel();

                if( level != m_zoomLevel )
                {
                    m_zoomLevel = level;
                    OnZoomChanged();
                }
            }

            //to cope with possible zoom changes
            m_bubbleManager?.UpdateBubbleBounds();

            // The zoom check and bubble update above run even while events are ignored. Only
            // pushing the area back to the map is skipped, so the value Query just read from the
            // engine is not written back to it.
            if( m_ignoreEvents )
            {
                return;
            }

            // If the control is not a MapControl or the engine is not ready yet, the area is kept
            // in m_pendingViewArea instead.
            MapControl map = MapControl as MapControl;

            if( map != null && IsMapEngineReady )
            {
                // The map is ready, assign it the view area to it can update itself. (on GMaps Zoom buttons)
                map.ViewArea = ViewArea;
            }
            else
            {
                // If the map is not available (ex GMap+) save it so that it can be applied when the map will become ready.
                m_pendingViewArea = ViewArea; // If engine is not loaded, save the value, to apply it when it will be ready.
            }
        }

        private void OnZoomChanged()
        {
        }

        /// <summary>
        /// Does nothing unless the workspace offers a map object builder service and the canvas has
        /// an engine. The query result is delivered to LoadMapObjects with m_mapId as its state.
        /// </summary>
        private void Query()
        {
            Lantedor.Platform.Interfaces.Maps.IMapObjectBuilderService service = m_workspace?.Services.Get<Lantedor.Platform.Interfaces.Maps.IMapObjectBuilderService>();
            if( service != null )
            {
                if( m_geographicMapCanvas?.MapEngine != null )
                {
                    // Records the start of the query in Environment.TickCount milliseconds.
                    m_lastInvalidateTick = Environment.TickCount;
                    try
                    {
                        // Set inside try/finally so the flag is cleared even if GetViewArea
                        // throws; while it is set, OnViewAreaChanged does not push the area back
                        // to the map.
                        m_ignoreEvents = true;
                        ViewArea = m_geographicMapCanvas.MapEngine.GetViewArea( true ); // Get map changes from the map. e.g., new position/zoom when the user drags the map on screen. 
                    }
                    finally
                    {
                        m_ignoreEvents = false;
                    }

                    // Find out what the map's rendering will look like to determine what entities will be queried.
                    // - Use the entities that will be shown, not the actual map objects.
                    // - Mainly for GMap+, where it's used to find out when an entity does not appear in any layer so that it can be displayed standalone.
                    IBOSupportMaps map = m_proxy?.EntityManager.GetEntity<IBOSupportMaps>( MapId );
                    // Falls back to MapId itself when there is no proxy or the entity is not an
                    // IBOSupportMaps; otherwise the entity's Map Guid is used as the query key.
                    Guid key = MapId;
                    if( map != null )
                    {
                        key = map.Map;
                    }

                    var context = new MapObjectBuilderContext( key, ViewArea, MapControlContext?.Page, MapControlContext?.TileState, SpecificProviders, false );
                    // don't use the cache since entities may have changed their view area since last query
                    service.BeginQuery( context, LoadMapObjects, m_mapId );
                }
            }
        }

        /// <summary>
        /// Returns early unless m_isStandardLicense is set and an engine exists, and in that case
        /// the lasso and cross are left as they are.
        /// </summary>
        private void ProcessSmartInputs()
        {
            if( !m_isStandardLicense || m_geographicMapCanvas.MapEngine == null )
            {
                return;
            }

            // The lasso is centered on the mouse-down point. For example, a click at (200,150)
            // with a 40 by 20 lasso gives left 180 and top 140.
            double top = m_mouseDownLeftClickPosition.Y - LassoRectangle.ActualHeight / 2;
            double left = m_mouseDownLeftClickPosition.X - LassoRectangle.ActualWidth / 2;

            // Use the lasso area only when it is at least as large as the cross
            SmartClickPosition position = LassoRectangle.Width >= Cross.Width && LassoRectangle.Height >= Cross.Height ?
                new SmartClickPosition( left, top, new Size( LassoRectangle.ActualWidth, LassoRectangle.ActualHeight ) ) :
                new SmartClickPosition( left, top );

            // The smart click runs only when the current map can be found, but the lasso is reset
            // either way.
            IBOMap map = GetMap( MapId );
            if( map != null )
            {
                SmartClickHandler.OnSmartClick( m_workspace, GetViews(), position, map, MapEngine );
            }

            // The lasso is hidden and shrunk to zero, and the cross hidden, after every handled
            // click so the next gesture starts empty.
            LassoRectangle.Visibility = Visibility.Collapsed;
            LassoRectangle.Height = 0;
            LassoRectangle.Width = 0;
            Cross.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gathers entity Guids under the given geometry, keeping tile layouts apart from other
        /// entities. It then shows the other entities together in one call and each layout in its
        /// own call.
        /// </summary>
        private void DisplayHitTestEntities( HitTestParameters hitTestGeometry )
        {
            List<Guid> itemsHit = new List<Guid>();
            List<Guid> layoutsHit = new List<Guid>();

            // The filter is null and the callback always returns Continue, so every visual inside
            // the geometry is visited, including those stacked under others.
            VisualTreeHelper.HitTest( this, null, result =>
            {
                FrameworkElement element = result.VisualHit as FrameworkElement;
                // The hit is usually a child visual, so the owning MapItem is found by walking up
                // the tree; hits that are not FrameworkElements are ignored.
                MapItem mapItem = element != null ? DependencyObjectHelper.FindAncestor<MapItem>( element ) : null;

                if( mapItem != null && mapItem.IsVisible )
                {
                    // A cluster adds all its linked members without the lasso-center test applied
                    // to single items; the All checks keep each Guid only once even when several
                    // parts of a cluster are hit.
                    if( mapItem is Cluster cluster )
                    {
                        itemsHit.AddRange( cluster.Items.OfType<MOEntity>()
                            .Where( i => !( i is MOTileLayout ) )
                            .Where( x => x.Link.HasValue && itemsHit.All( elem => elem != x.Link.Value ) )
                            .Select( x => x.Link.Value ) );

                        layoutsHit.AddRange( cluster.Items.OfType<MOTileLayout>()
                            .Where( x => x.Link.HasValue && layoutsHit.All( g => x.Link.HasValue && g != x.Link.Value ) )
                            .Select( x => x.Link.Value ) );
                    }
                    else if( mapItem is EntityMapItem entityMapItem )
                    {
                        Point center = new Point( Canvas.GetLeft( mapItem ) + mapItem.ActualWidth / 2, Canvas.GetTop( mapItem ) + mapItem.ActualHeight / 2 );

                        // Only keep the items whose center is inside the lasso
                        bool isInLasso = center.X >= Canvas.GetLeft( LassoRectangle ) && center.X <= Canvas.GetLeft( LassoRectangle ) + LassoRectangle.ActualWidth &&
                                         center.Y >= Canvas.GetTop( LassoRectangle ) && center.Y <= Canvas.GetTop( LassoRectangle ) + LassoRectangle.ActualHeight;

                        if( isInLasso )
                        {
                            if( mapItem is TileLayout )
                            {
                                if( layoutsHit.All( x => x != entityMapItem.EntityId ) )
                                {
                                    layoutsHit.Add( entityMapItem.EntityId );
                                }
                            }
                            else if( itemsHit.All( x => x != entityMapItem.EntityId ) )
                            {
                                itemsHit.Add( entityMapItem.EntityId );
                            }
                        }
                    }
                }

                return HitTestResultBehavior.Continue;
            }, hitTestGeometry );

            // The lasso is reset before entities are shown, so it disappears whether or not
            // anything was hit.
            LassoRectangle.Visibility = Visibility.Collapsed;
            LassoRectangle.Height = 0;
            LassoRectangle.Width = 0;

            if( m_workspace != null )
            {
                if( itemsHit.Count > 0 )
                {
                    // Only plain entities are filtered for displayability; layouts are passed
                    // through without that filter.
                    List<Guid> displayableEntities = FilterOnlyDisplayableEntities( itemsHit );
                    DisplayEntities( displayableEntities, false );
                }

                if( layoutsHit.Count > 0 )
                {
                    // Each layout is shown in its own call with the flag set, unlike the plain
                    // entities, which are shown together in one call.
                    foreach( Guid layout in layoutsHit )
                    {
                        DisplayEntities( new List<Guid>() { layout }, true );
                    }
                }
            }
        }

        private void RefreshDisplayedContent()
        {
            ITileState tileState = null;
            // Only a single monitored tile state is shown; zero or several monitored entries set
            // DisplayedTileState to null.
            if( m_currentlyMonitoring.Count == 1 )
            {
                tileState = m_currentlyMonitoring.FirstOrDefault().Value;
            }

            DisplayedTileState = tileState;
        }

        private void RepositionViews( bool onlyVisibleViews )
        {
            if( MapEngine != null )
            {
                // Views are repositioned only when an engine exists and GetViews returns a list.
                IList<IMapObjectView> views = GetViews();
                if( views != null )
                {
                    m_geographicMapCanvas.Reposition( views, onlyVisibleViews );
                }
            }
        }

        /// <summary>
        /// Unsubscribe must run against the same m_bubbleManager instance before it is replaced, or
        /// the old manager keeps calling these handlers.
        /// </summary>
        private void SubscribeBubbleManager()
        {
            if( m_bubbleManager != null )
            {
                m_bubbleManager.TileClosed += OnBubbleManagerTileClosed;
                m_bubbleManager.TileGotFocus += OnBubbleManagerTileGotFocus;
            }
        }
        private void UnsubscribeBubbleManager()
        {
            if( m_bubbleManager != null )
            {
                m_bubbleManager.TileClosed -= OnBubbleManagerTileClosed;
                m_bubbleManager.TileGotFocus -= OnBubbleManagerTileGotFocus;
            }

        }
        /// <summary>
        /// The same LayerManager instance must be passed to the unsubscribe below for the handler
        /// to be removed.
        /// </summary>
        private void SubscribeLayersManager()
        {
            if( LayerManager != null )
            {
                LayerManager.LayerIsDisplayedChanged += OnLayerIsDisplayedChanged;
            }
        }

        private void UnsubscribeLayersManager()
        {
            if( LayerManager != null )
            {
                LayerManager.LayerIsDisplayedChanged -= OnLayerIsDisplayedChanged;
            }
        }

        /// <summary>
        /// Monitoring attaches by making this control the Host and detaches by clearing it, so when
        /// IsMonitoring is false this call detaches just like StopMonitoring.
        /// </summary>
        private void StartMonitoring()
        {
            if( m_mapMonitoring != null )
            {
                if( IsMonitoring )
                {
                    m_mapMonitoring.Host = this;
                }
                else
                {
                    m_mapMonitoring.Host = null;
                }
            }
        }

        private void StopMonitoring()
        {
            if( m_mapMonitoring != null )
            {
                m_mapMonitoring.Host = null;
            }
        }

        private void SubscribeMapControl()
        {
            if( m_geographicMapCanvas != null )
            {
                m_geographicMapCanvas.LayersReset += OnMapControlLayersReset;
                m_geographicMapCanvas.MapEngineLoaded += OnMapEngineLoaded;
                m_geographicMapCanvas.SelectionChanged += OnMapControlSelectionChanged;
                m_geographicMapCanvas.ViewChanged += OnMapControlViewChanged;
                m_geographicMapCanvas.RefreshMapObjectsRequested += OnRefreshMapObjectsRequested;
            }
        }

        private void UnsubscribeMapControl()
        {
            if( m_geographicMapCanvas != null )
            {
                m_geographicMapCanvas.LayersReset -= OnMapControlLayersReset;
                m_geographicMapCanvas.MapEngineLoaded -= OnMapEngineLoaded;
                m_geographicMapCanvas.SelectionChanged -= OnMapControlSelectionChanged;
                m_geographicMapCanvas.ViewChanged -= OnMapControlViewChanged;
                m_geographicMapCanvas.RefreshMapObjectsRequested -= OnRefreshMapObjectsRequested;
            }
        }
        private void SubscribeMapEngine()
        {
            if( MapEngine != null )
            {
                // The unsubscribe method builds new delegates, which still remove these because
                // delegates to the same method and target compare equal.
                MapEngine.Ready += new EventHandler( OnMapEngineReady );
                MapEngine.MouseUp += new EventHandler<MapMouseEventArgs>( OnMapEngineMouseUp );
            }
        }

        private void UnsubscribeMapEngine()
        {
            if( MapEngine != null )
            {
                MapEngine.Ready -= new EventHandler( OnMapEngineReady );
                MapEngine.MouseUp -= new EventHandler<MapMouseEventArgs>( OnMapEngineMouseUp );
            }
        }

        /// <summary>
        /// Copies the UniqueId of each non-null view in m_currentlySelected into SelectedItems,
        /// then refreshes the alarm notifications for the new selection, and returns that same
        /// list.
        /// </summary>
        private List<Guid> SynchronizeSelection()
        {
            List<Guid> selectedTiles = new List<Guid>();

            foreach( Lantedor.Platform.Interfaces.Maps.IMapObjectView item in m_currentlySelected )
            {
                if( item != null )
                {
                    selectedTiles.Add( item.UniqueId );
                }
            }

            // Apply the selected changes
            try
            {
                // Set inside try/finally so code reacting to the SelectedItems change can tell the
                // change came from here, and so the flag is cleared even if the assignment throws.
                m_isApplyingSelection = true;
                SelectedItems = selectedTiles;
            }
            finally
            {
                m_isApplyingSelection = false;
            }

            // Update the notifications for the newly selected items
            if( m_mapMonitoring != null )
            {
                m_mapMonitoring.UpdateAlarmsNotifications();
            }

            return selectedTiles;
        }

        /// <summary>
        /// With no proxy, nothing is attached; the unsubscribe method must see the same m_proxy for
        /// the handlers to be removed.
        /// </summary>
        private void SubscribeProxy()
        {
            if( m_proxy != null )
            {
                m_proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                m_proxy.LoggedOff += OnProxyLoggedOff;
                m_proxy.LoggedOn += OnProxyLoggedOn;
            }
        }

        private void UnsubscribeProxy()
        {
            if( m_proxy != null )
            {
                m_proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                m_proxy.LoggedOff -= OnProxyLoggedOff;
                m_proxy.LoggedOn -= OnProxyLoggedOn;
            }
        }
        #endregion Methods
    }
}
