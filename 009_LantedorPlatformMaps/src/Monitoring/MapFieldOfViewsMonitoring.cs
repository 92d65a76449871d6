/*
 * Tracks the pan, tilt and zoom of movable cameras shown as field-of-view adorners on a map, and
 * sends operator edits of those adorners back to the cameras as PTZ commands. Initialize must run
 * first. It sets the workspace and the Items dictionary, works out CanUsePtz, reads the client
 * network, and creates one aggregate coordinates manager subscribed to CoordinatesReceived.
 * AddItem subscribes to each adorner's events and groups non-fixed adorners under a CameraIdentity
 * key, registering new cameras with the manager. Positions flow from the manager to the visible
 * adorners of the matching camera, while adorner edits flow back as absolute commands; ClearItems
 * and Dispose undo subscriptions and registrations.
 */
using Lantedor.Media;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Media.Events;
using Lantedor.Media.Ptz;
using Lantedor.Platform.Interfaces.Options;

namespace Lantedor.Platform.Maps.Monitoring
{
    /// <summary>
    /// Represents a PTZ camera monitoring on a map
    /// </summary>
    internal sealed class MapFieldOfViewsMonitoring : IWorkspaceExtension, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created once in Initialize when the workspace has a proxy; every member that uses it
        /// checks for null, and Dispose sets it back to null.
        /// </summary>
        private AggregatePtzCoordinatesManager m_aggregatePtzCoordinatesManager;
        /// <summary>
        /// Stays Guid.Empty when the workspace or its network options are missing, and is passed to
        /// the manager, the stream lookup and CameraIdentity.Build.
        /// </summary>
        private Guid m_networkId = Guid.Empty;
        /// <summary>
        /// Every adorner whose events are subscribed, fixed ones included, so ClearItems can detach
        /// them all; Items holds only non-fixed adorners.
        /// </summary>
        private readonly List<FieldOfViewAdorner> m_allFieldOfViews = new List<FieldOfViewAdorner>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// True only when the feature is available and the user holds BasicPtzOperations; while
        /// false, AddItem ignores every adorner.
        /// </summary>
        public bool CanUsePtz { get; private set; }
        /// <summary>
        /// Null until Initialize runs. Lookups match keys on CameraId alone rather than on the
        /// whole key.
        /// </summary>
        public Dictionary<CameraIdentity, List<FieldOfViewAdorner>> Items { get; private set; }
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }
        /// <summary>
        /// Checked by AddItem and OnCoordinatesReceived only, so turning it off stops registrations
        /// and position updates but not outgoing PTZ commands.
        /// </summary>
        public bool IsMonitoring { get; set; }

        #endregion

        #region Constructors

        public MapFieldOfViewsMonitoring()
        {
            IsMonitoring = true;
        }

        #endregion Constructors

        #region Methods

        public void Dispose()
        {
            // Runs before the manager is torn down because ClearItems needs the manager to
            // unregister the tracked cameras.
            ClearItems();

            // The IsDisposed check lets Dispose run more than once without touching a disposed
            // manager.
            if (m_aggregatePtzCoordinatesManager != null && !m_aggregatePtzCoordinatesManager.IsDisposed)
            {
                UnsubscribeAggregatePtzCoordinatesManager();
                m_aggregatePtzCoordinatesManager.Dispose();
                m_aggregatePtzCoordinatesManager = null;
            }
        }

        /// <summary>
        /// Several keys can share one CameraId, so every matching key is visited, and only visible
        /// adorners take the new pan, tilt and zoom.
        /// </summary>
        private void OnCoordinatesReceived(object sender, PtzCoordinatesEventArgs e)
        {
            if (!IsMonitoring)
            {
                return;
            }

            foreach (var cameraIdentity in Items.Keys.Where(k => k.CameraId == e.CameraGuid))
            {
                if (Items.TryGetValue(cameraIdentity, out var fieldOfViews))
                {
                    foreach (var item in fieldOfViews)
                    {
                        if (item.IsVisible)
                        {
                            item.UpdatePtzFromCoordinates(e.Coordinates.Pan, e.Coordinates.Tilt, e.Coordinates.Zoom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an absolute command for the first key whose CameraId matches the edited adorner,
        /// stamped with the current user, application and that key's encoder before the manager
        /// sends it.
        /// </summary>
        private void OnFieldOfViewPtzChanged(object sender, FieldOfViewAdornerPtzArgs e)
        {
            if (e.EntityId != Guid.Empty && m_aggregatePtzCoordinatesManager != null)
            {
                var key = Items.Keys.FirstOrDefault(k => k.CameraId == e.EntityId);
                if (Items.ContainsKey(key))
                {
                    var command = PtzCoordinatesManagerHelpers.BuildPtzCommand(
                        PtzCoordinatesType.Absolute,
                        e.Pan,
                        e.Tilt,
                        e.Zoom,
                        out var errorDetails);
                    command.UserGuid = Workspace.Proxy.CurrentUserGuid;
                    command.UserAppGuid = Workspace.Proxy.ApplicationGuid;
                    command.EncoderId = key.EncoderId;
                    m_aggregatePtzCoordinatesManager.ControlPtz(key, command);
                }
            }
        }

        /// <summary>
        /// Fires when an adorner is bound to a different camera, so it can be filed under the new
        /// camera.
        /// </summary>
        private void OnFieldOfViewEntityIdChanged(object sender, EntityIdChangedArgs e)
        {
            UpdateFieldOfViewEntity(sender as FieldOfViewAdorner, e.OldEntityId, e.NewEntityId);
        }

        /// <summary>
        /// Must be called before any other member. The network id is read before the manager is
        /// created because the manager is built with it.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            Items = new Dictionary<CameraIdentity, List<FieldOfViewAdorner>>();

            // Both the feature flag and the user privilege are required; either one false keeps
            // every adorner out of monitoring.
            CanUsePtz = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "39889E92-6622-44E2-B08D-3D7C3FC50D03" }) && Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations);

            InitializeNetworkId();
            InitializePtzCoordinatesManager();
        }

        /// <summary>
        /// async void, so callers cannot await registration or observe its outcome.
        /// </summary>
        public async void AddItem(FieldOfViewAdorner item)
        {
            if (IsMonitoring && item != null && item.MapItemGuid != Guid.Empty && CanUsePtz)
            {
                if (!m_allFieldOfViews.Contains(item))
                {
                    SubscribeFieldOfView(item);
                    m_allFieldOfViews.Add(item);
                }

                // Fixed adorners stay subscribed but are never grouped under a camera, so they
                // receive no position updates.
                if (!item.IsFixed)
                {
                    var key = Items.Keys.FirstOrDefault(k => k.CameraId == item.MapItemGuid);
                    // An adorner for a camera that is already tracked joins that camera's list
                    // without contacting the manager again.
                    if (Items.ContainsKey(key) && Items.TryGetValue(key, out _))
                    {
                        Items[key].Add(item);
                    }
                    else
                    {
                        RetrieveCameraInfos(item.MapItemGuid, out var stream, out var videoEncoderId);
                        // Only a camera with a PTZ unicast stream and a video encoder is
                        // registered; any other camera is not tracked.
                        if (stream != string.Empty && videoEncoderId != Guid.Empty)
                        {
                            var cameraIdentity = CameraIdentity.Build(Workspace.Proxy, item.MapItemGuid, m_networkId);
                            // Added before the await, so a second adorner for the same camera that
                            // arrives meanwhile joins this list instead of registering the camera
                            // again.
                            Items.Add(cameraIdentity, new List<FieldOfViewAdorner> { item });

                            // Cancellation and disposal during registration are swallowed, and the
                            // key stays in Items.
                            try
                            {
                                if (m_aggregatePtzCoordinatesManager != null)
                                {
                                    // The label is "Camera " followed by the dictionary size after
                                    // the add, for example "Camera 3" when two cameras were
                                    // already tracked. A false result removes the key and detaches
                                    // the adorner's handlers.
                                    if (!await m_aggregatePtzCoordinatesManager.AddCameraAsync(
                                        new List<CameraIdentity> { cameraIdentity },
                                        "Camera " + Items.Count))
                                    {
                                        Items.Remove(cameraIdentity);
                                        UnsubscribeFieldOfView(item);
                                        m_allFieldOfViews.Remove(item);
                                    }
                                }
                            }
                            catch (TaskCanceledException)
                            {
                            }
                            catch (OperationCanceledException)
                            {
                            }

                            catch (ObjectDisposedException)
                            {
                                /* the tasks in the AddCameraAsync method can be cancelled */
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The adorner is always unsubscribed if it was tracked. When the manager exists, the
        /// adorner leaves that camera's list, and the camera is unregistered and its key dropped
        /// once the list is empty.
        /// </summary>
        public void RemoveItem(FieldOfViewAdorner item)
        {
            if (item != null)
            {
                var key = Items.Keys.FirstOrDefault(k => k.CameraId == item.MapItemGuid);

                if (m_allFieldOfViews.Contains(item))
                {
                    UnsubscribeFieldOfView(item);
                    m_allFieldOfViews.Remove(item);
                }

                if (m_aggregatePtzCoordinatesManager != null && Items.ContainsKey(key) && Items.TryGetValue(key, out var fieldOfView))
                {
                    fieldOfView.Remove(item);
                    if (fieldOfView.Count == 0)
                    {
                        List<CameraIdentity> cameras = new List<CameraIdentity> { key };
                        m_aggregatePtzCoordinatesManager.RemoveCamera(cameras);
                        Items.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters every tracked camera in one call, then detaches handlers from every
        /// subscribed adorner. Items must already exist, so this cannot run before Initialize.
        /// </summary>
        public void ClearItems()
        {
            if (m_aggregatePtzCoordinatesManager != null)
            {
                m_aggregatePtzCoordinatesManager.RemoveCamera(Items.Keys.ToList());
            }

            foreach (var item in m_allFieldOfViews)
            {
                UnsubscribeFieldOfView(item);
            }

            m_allFieldOfViews.Clear();
            Items.Clear();
        }

        private void InitializeNetworkId()
        {
            if (Workspace != null)
            {
                var networklOption = OptionsHelper.GetCurrentNetworkOptions(Workspace);
                if (networklOption != null)
                {
                    m_networkId = networklOption.ClientNetwork;
                }
            }
        }

        private void InitializePtzCoordinatesManager()
        {
            if (Workspace != null && Workspace.Proxy != null)
            {
                // Subscribing right after construction means positions are handled as soon as the
                // first camera is registered.
                m_aggregatePtzCoordinatesManager = new AggregatePtzCoordinatesManager(Workspace.Proxy, m_networkId);
                SubscribeAggregatePtzCoordinatesManager();
            }
        }

        /// <summary>
        /// Both outputs start empty, so a missing entity, an empty id or a missing workspace yields
        /// string.Empty and Guid.Empty for AddItem to test.
        /// </summary>
        private void RetrieveCameraInfos(Guid cameraId, out string stream, out Guid videoEncoderId)
        {
            stream = string.Empty;
            videoEncoderId = Guid.Empty;

            if (Workspace != null && cameraId != Guid.Empty)
            {
                var sourceObject = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(cameraId);
                if (sourceObject != null)
                {
                    try
                    {
                        // An ArgumentOutOfRangeException from the stream lookup is treated as
                        // having no PTZ stream.
                        stream = sourceObject.GetStreams(m_networkId).Get(StreamingType.Ptz, StreamingMode.Unicast).FirstOrDefault() ?? string.Empty;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        stream = string.Empty;
                    }

                    videoEncoderId = sourceObject.VideoEncoderDevice;
                }
            }
        }

        /// <summary>
        /// Moves adorners from the old camera's list to the new camera's list, or through AddItem
        /// when the new camera is not tracked yet.
        /// If nothing is moved, the sender goes through AddItem as a new adorner, which subscribes
        /// it only if it was not subscribed already.
        /// </summary>
        private void UpdateFieldOfViewEntity(FieldOfViewAdorner sender, Guid oldEntityId, Guid newEntityId)
        {
            var oldId = Items.Keys.FirstOrDefault(k => k.CameraId == oldEntityId);
            var newId = Items.Keys.FirstOrDefault(k => k.CameraId == newEntityId);

            List<FieldOfViewAdorner> targetItems = null;
            if (Items.ContainsKey(oldId))
            {
                // Selects adorners in the old list whose MapItemGuid already equals the new id.
                targetItems = Items[oldId].Where(value => (value.MapItemGuid == newEntityId)).ToList();
                foreach (var value in targetItems)
                {
                    Items[oldId].Remove(value);
                    if (Items.ContainsKey(newId))
                    {
                        Items[newId].Add(value);
                    }
                    else
                    {
                        AddItem(value);
                    }
                }
            }

            if (targetItems == null || targetItems.Count == 0)
            {
                if (sender != null)
                {
                    AddItem(sender);
                }
            }
        }

        /// <summary>
        /// Subscribe and unsubscribe must stay paired, because attaching the same handler twice
        /// would make it run twice per event.
        /// </summary>
        private void SubscribeFieldOfView(FieldOfViewAdorner fieldOfView)
        {
            if (fieldOfView != null)
            {
                fieldOfView.PtzChanged += OnFieldOfViewPtzChanged;
                fieldOfView.EntityIdChanged += OnFieldOfViewEntityIdChanged;
            }
        }

        private void UnsubscribeFieldOfView(FieldOfViewAdorner fieldOfView)
        {
            if (fieldOfView != null)
            {
                fieldOfView.PtzChanged -= OnFieldOfViewPtzChanged;
                fieldOfView.EntityIdChanged -= OnFieldOfViewEntityIdChanged;
            }
        }

        private void SubscribeAggregatePtzCoordinatesManager()
        {
            if (m_aggregatePtzCoordinatesManager != null)
            {
                m_aggregatePtzCoordinatesManager.CoordinatesReceived += OnCoordinatesReceived;
            }
        }

        private void UnsubscribeAggregatePtzCoordinatesManager()
        {
            if (m_aggregatePtzCoordinatesManager != null)
            {
                m_aggregatePtzCoordinatesManager.CoordinatesReceived -= OnCoordinatesReceived;
            }
        }

        #endregion Methods
    }
}
