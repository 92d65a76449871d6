/*
 * Controls what the map host shows on top of the map: bubbles and tiles, the selection, which
 * layers are visible, zooming to an entity, and removing objects or closing the map. The methods
 * share several collections: m_views (object guid to view), m_staticMapObjects, m_mapObjects,
 * m_currentlyMonitoring (keyed by view UniqueId), m_currentlySelected and m_hiddenEventsItems.
 * m_bubbleManager attaches and detaches every bubble. When Remove nests locks it takes
 * m_staticMapObjects, then m_views, then m_mapObjects. CloseCurrentMap locks each collection on
 * its own.
 */
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Layers.Visual;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
using Point = System.Windows.Point;
using Lantedor.Mapping.Layers;

namespace Lantedor.Platform.Maps.Controls
{
	/// <summary>
	/// Interaction logic for MapHost.xaml
	/// </summary>
	public partial class MapHost : UserControl, IMapHost, IMapInstance, IWorkspaceExtension, IDisposable, IEventLauncherSynchronize
	{
		/// <summary>
		/// Display a view in the container
		/// </summary>
		public void DisplayContent(IMapObjectView view, FrameworkElement content, Coordinate? location = null, bool force = false)
		{
			// Unless force is set, nothing is shown for a null view or null content, or when the
			// view already has a topmost notification. Force skips all three guards.
			if (!force && (view == null || content == null || HasTopMostNotification(view)))
			{
				return;
			}

			// A view already tracked in m_currentlyMonitoring keeps its current bubble state, so
			// plain content never replaces it unless forced.
			if (!force && m_currentlyMonitoring.ContainsKey(view.UniqueId))
			{
				return;
			}

			// Hidden items are matched by UniqueId, not by reference, so a new view instance of a
			// hidden item stays hidden too.
			if (!force && m_hiddenEventsItems.Any((IMapObjectView i) => i.UniqueId == view.UniqueId))
			{
				return;
			}

			// A null host means nothing is attached and the call ends quietly.
			NotificationBubbleHost bubbleHost = m_bubbleManager.AssignNotificationBubble(view, m_viewboxContainer);

			if (bubbleHost != null)
			{
				bubbleHost.Attach(view, this, content, location);
			}
		}

		/// <summary>
		/// Display all bubbles possibles for this object according to the fields
		/// </summary>
		public void DisplayNotificationTileContent(IMapObjectView view, FieldsCollection fields, bool force = false)
		{
			// A view that is monitored, has a topmost or alarm notification, or is hidden stops
			// here on a normal call. A forced call only drops the monitoring entry and carries on;
			// the notification flags themselves stay as they are.
			if (m_currentlyMonitoring.ContainsKey(view.UniqueId) ||
				HasTopMostNotification(view) ||
				HasAlarmNotification(view) ||
				m_hiddenEventsItems.Any((IMapObjectView i) => i.UniqueId == view.UniqueId))
			{
				if (force)
				{
					m_currentlyMonitoring.Remove(view.UniqueId);
				}
				else
				{
					return;
				}
			}

			// The tile path runs for a view that is not yet in m_currentlySelected, or one that
			// has neither a notification nor an alarm. A selected view with a notification skips
			// everything below.
			if (!m_currentlySelected.Contains(view) ||
				(!HasNotification(view) && !HasAlarmNotification(view)))
			{
				// A layer that is missing (null) counts as visible. Only an existing layer that is
				// not Visible hides the notification.
				if (LayerManager.GetLayer(view.LayerId) != null && LayerManager.GetLayer(view.LayerId).Visibility != Visibility.Visible)
				{
					view.HideNotification();
					return;
				}

				NotificationBubbleHost bubbleHost = m_bubbleManager.AssignNotificationBubble(view, m_viewboxContainer);

				// Attach returning true means the bubble handled the fields itself. Only a false
				// result marks the view as selected and builds a tile from the same fields.
				if (bubbleHost != null && !bubbleHost.Attach(view, fields, this))
				{
					m_currentlySelected.Add(view);
					// If the service or its built content is null, the view stays in
					// m_currentlySelected with no tile displayed.
					var tileContentBuilderService = m_workspace.Services.Get<ITileContentBuilderService>();
					if (tileContentBuilderService != null)
					{
						var tileContent = tileContentBuilderService.Build(fields);
						if (tileContent != null)
						{
							DisplayTile(view, tileContent, force);
						}
					}
				}
			}
		}

		/// <summary>
		/// The tile is detached for m_previousMapId, not m_mapId, and then its update content is
		/// hidden.
		/// </summary>
		public void HideTile(IMapObjectView view, bool shouldKeepBubblesOpen = false)
		{
			if (view != null)
			{
				m_bubbleManager.DetachTile(view, m_previousMapId, shouldKeepBubblesOpen);
				HideTileUpdateContent(view);
			}
		}

		public void HideNotification(IMapObjectView view)
		{
			if (view != null)
			{
				m_bubbleManager.DetachNotification(view);
			}
		}

		/// <summary>
		/// Detaches bubbles for the current m_mapId, then forgets every monitored tile and the
		/// displayed tile state.
		/// </summary>
		public void DetachAll()
		{
			if (m_bubbleManager != null)
			{
				m_bubbleManager.DetachAll(m_mapId);
			}
			m_currentlyMonitoring.Clear();
			DisplayedTileState = null;
		}

		/// <summary>
		/// Every view with an alarm loses its notification through HideNotification, which detaches
		/// the whole notification, not just the alarm part.
		/// </summary>
		public void DetachAllAlarms()
		{
			foreach (IMapObjectView entityView in GetViews())
			{
				if (HasAlarmNotification(entityView))
				{
					HideNotification(entityView);
				}
			}
		}

		/// <summary>
		/// A null SelectedItems stays null; only an existing list is replaced with a new empty one.
		/// </summary>
		public void ClearSelection()
		{
			if (SelectedItems != null)
			{
				SelectedItems = new List<Guid>();
			}

			m_currentlySelected?.Clear();
		}

		/// <summary>
		/// Converts a coordinate into a location in this instance of <see cref="MapHost"/> that is in pixels.
		/// </summary>
		/// <param name="coor"><see cref="Coordinate"/> in geographic lat, lon.</param>
		/// <returns><see cref="Point"/> in pixels relative to this <see cref="MapEngine"/> that represents the input <see cref="Coordinate"/>. Null if it is not possible.</returns>
		public Point? CoordinateToPixel(Coordinate coor)
		{
			return m_geographicMapCanvas.MapEngine.CoordinateToPixel(coor);
		}

		/// <summary>
		/// Converts a pixel into a geographical position.
		/// </summary>
		/// <param name="pt"><see cref="Point"/> in pixels relative to this instance of <see cref="MapEngine"/> will be converted into a <see cref="Coordinate"/>.</param>
		/// <returns>Coordinate in geographic lat, lon.</returns>
		public Coordinate PixelToCoordinate(Point pt)
		{
			return m_geographicMapCanvas.MapEngine.PixelToCoordinate(pt);
		}

		/// <summary>
		/// Close the current map
		/// </summary>
		public void CloseCurrentMap()
		{
			// Clears state in this order: name notifications, then the canvas, then each object
			// collection under its own lock. Views are disposed before m_views is cleared, and
			// bubbles are detached for m_previousMapId.
			m_currentlyDisplayingNameNotifications.Clear();
			m_geographicMapCanvas?.Close();

			lock (m_staticMapObjects)
			{
				m_staticMapObjects.Clear();
			}

			lock (m_mapObjects)
			{
				m_mapObjects.Clear();
			}


			lock (m_views)
			{
				// Nothing is removed during the loop, so enumerating Values while disposing is
				// valid; the dictionary is cleared after the loop.
				foreach (IMapObjectView view in m_views.Values)
				{
					if (view is IDisposable)
					{
						((IDisposable)view).Dispose();
					}
				}

				m_views.Clear();
			}

			lock (m_currentlySelected)
			{
				m_currentlySelected.Clear();
			}

			if (m_lastUpdates != null)
			{
				m_lastUpdates.Clear();
			}

			if (m_bubbleManager != null)
			{
				m_bubbleManager.DetachAll(m_previousMapId);
			}

			if (m_mapMonitoring != null)
			{
				m_mapMonitoring.ClearEntityMonitorFilter();
			}

			m_currentlyMonitoring.Clear();
			m_hiddenEventsItems.Clear();
			DisplayedTileState = null;
			SmartClickToggleEnabled = false;
		}

		/// <summary>
		/// Unknown ids are ignored. The view flag and the canvas selection are changed together
		/// under the m_views lock, so they stay in step.
		/// </summary>
		public void SelectItem(Guid id, bool selected)
		{
			lock (m_views)
			{
				if (m_views.TryGetValue(id, out var view))
				{
					if (selected)
					{
						view.IsSelected = true;
						m_geographicMapCanvas.SelectedItems.Add(view);
					}
					else
					{
						view.IsSelected = false;
						m_geographicMapCanvas.SelectedItems.Remove(view);
					}
				}
			}
		}

		/// <summary>
		/// Wraps the object in a one-item list and awaits the batch overload.
		/// </summary>
		public async Task Add(IMapObject mapObject)
		{
			await Add(new List<IMapObject>() { mapObject });
		}

		public void Add(Visual visual, Guid layerId)
		{
			// Should add to a layer to make above map
			if (m_geographicMapCanvas.LayersManager is MapLayerManager manager)
			{
				// When LayersManager is not a MapLayerManager, the visual is silently not added.
				manager.AddObject(visual, layerId);
			}
		}

		public void Remove(IMapObject mapObject)
		{
			this.Remove(new List<IMapObject>() { mapObject });
		}

		/// <summary>
		/// Remove an item from map
		/// </summary>
		public void Remove(IList<IMapObject> mapObjects)
		{
			// Views whose bubbles were detached are collected here, so their monitoring entries
			// can be removed once the locks are released.
			List<IMapObjectView> detachTileFor = new List<IMapObjectView>();
			bool shouldUpdateFilters = false;
			// Remove from existing map and detach bubbles
			lock (m_staticMapObjects)
			{
				lock (m_views)
				{
					foreach (IMapObject mapObject in mapObjects)
					{
						// Find the MapObjectView
						Guid mapObjectGuid = mapObject.Guid;

						// Any IIdentityItem in the batch causes a single filter update after the
						// loop, whether or not it had a view.
						if (mapObject is IIdentityItem)
						{
							shouldUpdateFilters = true;
						}
						if (m_views.TryGetValue(mapObjectGuid, out IMapObjectView view))
						{
							if (m_bubbleManager != null && view != null)
							{
								// The tile is detached with Guid.Empty as map id. A view is only
								// queued in detachTileFor when a bubble manager exists.
								m_bubbleManager.DetachTile(view, Guid.Empty);
								m_bubbleManager.DetachNotification(view);
								// Add the view to detach tile for
								detachTileFor.Add(view);
							}

							// Remove view
							m_geographicMapCanvas.Remove(view);
							// The view is taken off the canvas before it is disposed and dropped
							// from m_views.
							if (view is IDisposable)
							{
								((IDisposable)view).Dispose();
							}

							m_views.Remove(mapObjectGuid);
						}

						m_staticMapObjects.Remove(mapObject);

						lock (m_mapObjects)
						{
							if (m_mapObjects.ContainsKey(mapObject.Guid))
							{
								m_mapObjects.Remove(mapObject.Guid);
							}
						}
					}

					// Clustering is invalidated once per batch, not once per object, unless
					// DelayClusteringOnAdd postpones it.
					if (!DelayClusteringOnAdd)
					{
						InvalidateMapObjects();
					}
				}
			}

			// Update the dictionary
			if (detachTileFor.Count > 0)
			{
				// Remove all the view for which we called DetachTile from the monitored dictionary
				List<KeyValuePair<Guid, ITileState>> monitored = m_currentlyMonitoring.ToList();
				// Monitoring keys are view UniqueIds, not map object guids, so they are matched
				// against the collected views. The ToList snapshot lets entries be removed while
				// iterating.
				List<Guid> detachedViewIds = (from v in detachTileFor
								   select v.UniqueId).ToList();
				foreach (KeyValuePair<Guid, ITileState> item in monitored)
				{
					if (detachedViewIds.Contains(item.Key))
					{
						m_currentlyMonitoring.Remove(item.Key);
					}
				}
			}

			if (shouldUpdateFilters)
			{
				UpdateEntityMonitorFilter();
			}
			// Runs even when nothing was found to remove.
			RefreshDisplayedContent();
		}

		/// <summary>
		/// Removes all views. This function does not detach tile, and it also removes 
		/// the layout objects from the canvas
		/// </summary>
		public void RemoveAllViews()
		{
			// Unlike Remove, the views here are not disposed, and m_staticMapObjects and
			// m_mapObjects are left as they are. DetachAll is called without a map id.
			lock (m_views)
			{
				var views = new List<Lantedor.Mapping.Interface.IMapObjectView>(m_views.Values);
				m_geographicMapCanvas.Remove(views);
				m_views.Clear();
				m_bubbleManager.DetachAll();
				m_currentlyMonitoring.Clear();
				DisplayedTileState = null;
			}
		}

		/// <summary>
		/// Show the advanced settings dialog. Allows to configure the map display and map sources
		/// </summary>
		public void ShowAdvancedSettingsDialog()
		{
			m_geographicMapCanvas.ShowAdvancedSettingsDialog();
		}

		/// <summary>
		/// show select layer dialog
		/// </summary>
		public void ShowSelectLayersDialog()
		{
			// After the dialog, data is queried again so entities on newly enabled layers appear.
			// Views on layers that are now inactive lose any notification or alarm, and then
			// bubbles and alarms are refreshed.
			m_geographicMapCanvas.ShowSelectLayersDialog();

			//Reload Data to show all added entities after enabling layer
			Query();

			var activeLayers = GetActiveLayers();
			foreach (var entityView in GetViews())
			{
				if (!activeLayers.Contains(entityView.LayerId))
				{
					if (HasNotification(entityView) || HasAlarmNotification(entityView))
					{
						HideNotification(entityView);
					}
				}
			}

			RefreshBubblesAndAlarms();
		}

		/// <summary>
		/// Show all the views that needs to be displayed according to the fields
		/// </summary>
		private void ShowViews(IMapObjectView view, IMapObject mapObject)
		{
			// A map object with null fields shows nothing.
			FieldsCollection fields = mapObject.Fields;
			if (fields != null)
			{
				// Call the display bubbles with awareness of the top right bubble
				DisplayNotificationTileContent(view, fields, force: false /* no force, we don't care about the current state of the monitoring */);
			}
		}

		/// <summary>
		/// List the active map layers
		/// </summary>
		public List<Guid> GetActiveLayers()
		{
			// Only MapVisualsLayer layers are counted. A null canvas gives an empty list.
			return m_geographicMapCanvas?.LayersManager.Layers.OfType<MapVisualsLayer>().Where(l => l.IsDisplayed).Select(l => l.Id).ToList() ?? new List<Guid>();
		}

		/// <summary>
		/// Sets the active layers
		/// </summary>
		public void SetActiveLayers(List<Guid> activeLayers)
		{
			if (m_geographicMapCanvas != null)
			{
				// An empty list restores the layers instead of hiding all of them. With [A], every
				// visuals layer is hidden and then A is shown; ids that are not found or not
				// MapVisualsLayer are ignored.
				if (activeLayers.Any())
				{
					m_geographicMapCanvas.LayersManager.Layers.OfType<MapVisualsLayer>().ForEach(l => l.IsDisplayed = false);
					foreach (Guid id in activeLayers)
					{
						IMapLayer layer = m_geographicMapCanvas.LayersManager.GetLayer(id);

						if (layer is MapVisualsLayer mapVisualsLayer)
						{
							mapVisualsLayer.IsDisplayed = true;
						}
					}
				}
				else
				{
					m_geographicMapCanvas.RestoreLayers();
				}
			}
		}

		public void SetActiveLayers(List<LayerSerializationData> allLayers)
		{
			if (m_geographicMapCanvas != null)
			{
				// Saved data such as {A displayed, B hidden} gives [A]. A loaded KML layer K that
				// is not in the saved data is added to give [A, K]. If that lookup throws, the
				// saved list is used as it is.
				List<Guid> activeLayers = allLayers.Where(layer => layer.IsDisplayed).Select(layer => layer.Id).ToList();

				if (activeLayers.Any())
				{
					// get current and the currently restored KML layers
					try
					{
						List<Guid> saveKmlLayers = m_geographicMapCanvas.LayersManager.Layers.OfType<KmlLayer>().Select(layer => layer.Id).ToList();
						foreach (Guid currentKmlLayer in saveKmlLayers)
						{
							if (!allLayers.Any(l => l.Id.Equals(currentKmlLayer)))
							{
								activeLayers.Add(currentKmlLayer);
							}
						}
					}
					catch (Exception)
					{
						// Swallow the exception because it's useless
					}

					SetActiveLayers(activeLayers);
				}
				else
				{
					m_geographicMapCanvas.RestoreLayers();
				}
			}
		}

		public void ZoomOnEntity(Guid entityId, FieldsCollection fields)
		{
			// Guid.Empty or a missing current map does nothing. The map object is found through
			// its Link, not its Guid.
			if (entityId != Guid.Empty)
			{
				IBOMap currentMap = GetMap(m_mapId);
				if (currentMap != null)
				{
					var mapObject = currentMap.MapObjects.FirstOrDefault(f => f.Link == entityId);

					if (mapObject != null)
					{
						IMapObjectView mapObjectView = GetViews().FirstOrDefault(v => v.MapObject?.Link == entityId);
						// With no view yet, the entity and fields are stored in RequestedEntity,
						// and the view area is set on the dispatcher to a zero-size rectangle at
						// the object's point. Of this branch and the next, only one ever runs.
						if (mapObjectView == null)
						{
							// Sets the entity to monitor
							RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(entityId, fields);
							// Zooms on the object and set this one as the one to resize
							Action action = () =>
							{
								ViewArea = new LatLngRectangle(mapObject.Latitude, mapObject.Longitude, mapObject.Latitude, mapObject.Longitude);
							};
							Dispatcher.BeginInvoke(action);
						}

						if (mapObjectView != null)
						{
							// The selection is added asynchronously on the dispatcher, so it lands
							// after this method returns.
							Action action = () =>
							{
								SelectedItems.Add(entityId);
							};
							Dispatcher.BeginInvoke(action);

							Guid layerId = mapObjectView.LayerId;
							// The layer is shown and also marked displayed, so the entity is
							// visible before the zoom.
							if (layerId != Guid.Empty && LayerManager != null)
							{
								LayerManager.ShowLayer(layerId);
								if (LayerManager.GetLayer(layerId) is MapVisualsLayer mapVisualsLayer)
								{
									mapVisualsLayer.IsDisplayed = true;
								}
							}

							// Request the zoom on the view, with no centering
							ZoomOnView(mapObjectView, fields);
						}
					}
				}
			}
		}

		public void ZoomOnView(IMapObjectView view, FieldsCollection fields)
		{
			// Passes true as the third argument of the three-argument ZoomOnView overload.
			ZoomOnView(view, fields, true);
		}
	}
}
