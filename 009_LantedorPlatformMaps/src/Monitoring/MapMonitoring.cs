/*
 * Connects a map host to a workspace's alarm and event services and keeps the map's items and
 * notification tiles in line with live alarms and events. Initialize fetches the services and
 * subscribes to them. Each service callback is moved onto this object's dispatcher and then
 * handled as a received, snoozed or state-changed alarm, or as an event batch. Those handlers add,
 * replace or remove entries in a locked list of active alarms and then redraw that list onto
 * visible, unclustered map items. Setting Host re-syncs the alarms onto the new host, and a
 * deferred rebuild of an entity filter decides which events the event service monitors. Alarm work
 * runs only while a feature licence is available, and event monitoring only while a configuration
 * flag allows it.
 */
namespace Lantedor.Platform.Maps.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Controls;
    using Lantedor.Platform.Maps.Items;
    using Lantedor.Sentinel.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Monitors;
    using Lantedor.Workspace.Options;
    using Lantedor.Workspace.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Alarms;
    using Lantedor.Platform.Directory.Proxy.Helpers.PrefetchMethods;
    using Lantedor.Platform.Monitoring.Filter;

    public class MapMonitoring : DependencyObject, IMapMonitoring, IWorkspaceExtension
    {
        /// <summary>
        /// Feature identifier passed to FeatureAvailabilityManager by IsStandardLicenseValid; while
        /// it is unavailable, no alarm subscription is made and every alarm handler returns early.
        /// </summary>
        private const string StandardMapNotificationsLicense = "39889E92-6622-44E2-B08D-3D7C3FC50D03";

        /// <summary>
        /// Every change, including the null that Dispose assigns, runs OnContainerPropertyChanged,
        /// which re-syncs alarms or clears the old host.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register(nameof(Host), typeof(MapHost), typeof(MapMonitoring), new PropertyMetadata(null, OnContainerPropertyChanged));

        /// <summary>
        /// Guards m_activeAlarms in ActiveAlarms, RefreshAlarms, SnoozeAlarms, UpdateAlarms,
        /// ProcessAlarmReceivedEvents and the deferred redraw.
        /// </summary>
        private readonly object m_alarmsLock = new object();
        /// <summary>
        /// Alarms this map currently shows. The received handler adds to it, snooze and acknowledge
        /// remove from it, and RefreshAlarms rebuilds it from the alarm service.
        /// </summary>
        private readonly List<AlarmItem> m_activeAlarms = new List<AlarmItem>();
        private IAlarmService m_alarmService;
        private readonly Dictionary<Guid, Guid> m_alarmSources;
        /// <summary>
        /// Entity ids whose events the event service is told to monitor. It stays null unless an
        /// event service exists and EnableMonitoring is true.
        /// </summary>
        private EntityMonitorFilter m_entityMonitorFilter;
        private IEventService m_eventService;
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        public MapMonitoring()
        {
            m_alarmSources = new Dictionary<Guid, Guid>();
            IsDisposed = false;
            // Default true, so UpdateEntityMonitorFilter also adds the linked children of clusters
            // to the filter.
            MonitorClusteredEntities = true;
        }

        public IMapHost Host
        {
            get { return (MapHost)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        /// <summary>
        /// When true, a batch that brings at least one new alarm may zoom the map, subject to the
        /// workspace's Immediate display option.
        /// </summary>
        public bool AllowCenterOnAlarm { get; set; }

        public List<AlarmItem> ActiveAlarms
        {
            get
            {
                lock (m_alarmsLock)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while
                    // dispatched handlers change the internal list, and edits to the copy are not
                    // reflected back.
                    return m_activeAlarms.ToList();
                }
            }
        }

        /// <summary>
        /// Specifies if this instance was disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public bool IsStandardLicenseValid
        {
            // Evaluated on every access rather than cached, so each alarm event sees the current
            // licence state.
            get { return FeatureAvailabilityManager.Instance.IsAvailable(StandardMapNotificationsLicense); }
        }

        /// <summary>
        /// Gets a value indicating whether display of alarms and events should be disabled or not.
        /// </summary>
        public static bool EnableMonitoring { get; }

        /// <summary>
        /// True while the monitoring shows alarms and events on a host.
        /// </summary>
        public bool IsEnabled => Host != null && EnableMonitoring;

        public bool MonitorClusteredEntities { get; set; }

        #region IDispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Assigning null fires OnItemsChanged with the old host, which detaches all of its
                // notifications and resets its alarm items to Unknown before the services are
                // released.
                Host = null;

                if (m_alarmService != null)
                {
                    // Handlers are removed before the reference is dropped, so the service no
                    // longer calls into this instance.
                    UnsubscribeAlarmService();
                    m_alarmService = null;
                }

                m_alarmSources.Clear();

                if (m_eventService != null)
                {
                    UnsubscribeEventService();
                    m_eventService = null;
                }

                if (m_entityMonitorFilter != null)
                {
                    m_entityMonitorFilter.Dispose();
                    m_entityMonitorFilter = null;
                }
            }
            // Set on both the dispose and finalizer paths; ProcessEvents checks it so that event
            // batches already queued on the dispatcher are ignored.
            IsDisposed = true;
        }

        /// <summary>
        /// Runs only Dispose(false), which marks the instance disposed and leaves services and the
        /// filter alone.
        /// </summary>
        ~MapMonitoring()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Reads the maps monitoring flag once for the process. When the current configuration is
        /// not a UiApplicationConfigurationBase, monitoring defaults to on. Because
        /// EnableMonitoring has only a getter, this is the only place it can be assigned.
        /// </summary>
        static MapMonitoring()
        {
            var configurationBase = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (configurationBase != null)
            {
                EnableMonitoring = configurationBase.Maps.EnableMonitoring;
            }
            else EnableMonitoring = true;
        }

        /// <summary>
        /// Handler function fot the DependancyProperty changed callback
        /// </summary>
        /// <param name="d">Instance of the element</param>
        /// <param name="e">DependancyPropertyChanged event args</param>
        private static void OnContainerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as MapMonitoring;
            viewer?.OnItemsChanged(e);
        }

        /// <summary>
        /// Invoked when an alarm is recieved
        /// </summary>
        /// <param name="sender">Alarm service instance</param>
        /// <param name="e">Alarm event args</param>
        private void OnAlarmServiceAlarmReceived(object sender, AlarmReceivedEventArgs e)
        {
            // The alarm service may raise this event off the UI thread, while map views are WPF
            // objects. The work runs at once if this thread already owns the dispatcher, otherwise
            // it is queued without blocking the caller.
            Action dispatchAction = () => { ProcessAlarmReceivedEvents(e); };

            if (Dispatcher.CheckAccess())
            {
                dispatchAction();
            }
            else
            {
                Dispatcher.BeginInvoke(dispatchAction);
            }
        }

        /// <summary>
        /// Invokes when if the alarm was swoozed
        /// </summary>
        /// <param name="sender">Alarm service instance</param>
        /// <param name="e">Alarm event args</param>
        private void OnAlarmServiceAlarmSnoozed(object sender, AlarmSnoozedEventArgs e)
        {
            // Same dispatcher marshalling as for received alarms.
            Action dispatchAction = () => { ProcessAlarmSnoozedEvent(e); };

            if (Dispatcher.CheckAccess())
            {
                dispatchAction();
            }
            else
            {
                Dispatcher.BeginInvoke(dispatchAction);
            }
        }

        /// <summary>
        /// Invoked when a change in the state of a alarm is received
        /// </summary>
        /// <param name="sender">Alarm service instance</param>
        /// <param name="e">Alarm state event args</param>
        private void OnAlarmServiceAlarmStateChanged(object sender, AlarmStateChangedEventArgs e)
        {
            // Same dispatcher marshalling as for received alarms.
            Action dispatchAction = () => { ProcessAlarmStateChangedEvent(e); };

            if (Dispatcher.CheckAccess())
            {
                dispatchAction();
            }
            else
            {
                Dispatcher.BeginInvoke(dispatchAction);
            }
        }

        /// <summary>
        /// Runs on the caller's thread without dispatching. It only asks the filter whether the
        /// event's fields match a monitored entity, and it does nothing when monitoring is disabled
        /// and the filter is null.
        /// </summary>
        private void OnEventServiceEventMonitored(object sender, EventMonitoredEventArgs e)
        {
            // Monitoring cannot be stopped once it's been started because
            // the EventService never gets notified when items are removed from the EntityMonitorFilter
            if (m_entityMonitorFilter != null && m_entityMonitorFilter.IsValid(e.Event.GetFields()))
            {
                e.MonitorEvent();
            }
        }

        private void OnEventServiceEventReceived(object sender, EventReceivedEventArgs e)
        {
            // Null or empty batches are dropped before anything is queued.
            if (e.Events != null && e.Events.Count > 0)
            {
                Action dispatchAction = () => { ProcessEvents(e.Events); };

                if (Dispatcher.CheckAccess())
                {
                    dispatchAction();
                }
                else
                {
                    Dispatcher.BeginInvoke(dispatchAction);
                }
            }
        }

        /// <summary>
        /// Method invoked when the item source is changed.
        /// </summary>
        /// <param name="e">DependancyPropertyChanged event args</param>
        private void OnItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            // A newly attached host gets the current alarms drawn onto it.
            if (Host != null)
            {
                UpdateAlarmsNotifications();
            }
            else if (e.OldValue != null)
            {
                // When the host is removed, the old host's tiles are detached and its alarm items
                // reset, so nothing stale stays visible there.
                if (e.OldValue is IMapHost oldView)
                {
                    //we need to clear all notifications as the container is changing
                    ClearAllNotifications(oldView);

                    foreach (var item in oldView.GetViews())
                    {
                        if (item is Items.Alarm alarm)
                        {
                            //reset item state after clearing notifications
                            alarm.State = AlarmState.Unknown;
                        }
                    }
                }
            }

            // Deferred at ContextIdle, so the filter rebuild runs after higher-priority work
            // already queued on the dispatcher.
            Dispatcher.BeginInvoke(new Action(UpdateEntityMonitorFilter), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
        }

        /// <summary>
        /// Must run before alarm events arrive, because DisplayAlarms, SnoozeAlarms, UpdateAlarms
        /// and RemoveAlarmContent all dereference m_workspace.Proxy.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // we always want the alarm service, if alarm check fails on SaveMap
            m_workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;

            if (m_workspace != null && m_workspace.Proxy != null)
            {
                // Kept even without a licence, so RefreshAlarms can still fill ActiveAlarms from
                // the service.
                m_alarmService = workspace.Services.Get<IAlarmService>();

                // Only subscribe if the map notifications (standard) license is enabled
                if (IsStandardLicenseValid)
                {
                    SubscribeAlarmService();
                }

                m_eventService = workspace.Services.Get<IEventService>();
                if (m_eventService != null && EnableMonitoring)
                {
                    // The filter is created and initialized before subscribing, because
                    // OnEventServiceEventMonitored consults it as soon as events start flowing.
                    m_entityMonitorFilter = new EntityMonitorFilter();
                    m_entityMonitorFilter.Initialize(m_workspace);

                    SubscribeEventService();
                }
            }
        }

        /// <summary>
        /// Replaces the whole list with the service's current alarms under the lock. It does not
        /// touch the map; callers redraw separately.
        /// </summary>
        public void RefreshAlarms()
        {
            if (m_alarmService != null)
            {
                lock (m_alarmsLock)
                {
                    m_activeAlarms.Clear();
                    foreach (AlarmItem alarmItem in m_alarmService.ActiveAlarms)
                    {
                        m_activeAlarms.Add(alarmItem);
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the DetachAll() method on the Host
        /// </summary>
        /// <param name="container">The IMapHost instance</param>
        private void ClearAllNotifications(IMapHost container)
        {
            // A null container is ignored.
            if (container != null)
            {
                container.DetachAll();
            }
        }

        /// <summary>
        /// Method invoked when the is any change in the alarm list.
        /// </summary>
        /// <param name="alarms">List of currently the active alarms.</param>
        public void CenterAutomaticallyOnAlarms(List<AlarmItem> alarms)
        {
            // Zooms only when the workspace's Alarm options set AlarmDisplayMode to Immediate and
            // no monitor's active page is a map page. The target is the last alarm in the list:
            // for [A, B] it zooms on B's UniqueId and fields. A missing option, any other mode or
            // an empty list does nothing.
            if (m_workspace != null && Host != null && alarms != null)
            {
                IOptionsExtension alarmWorkspaceOptionsExtension = m_workspace.Options["Alarm"];
                if (alarmWorkspaceOptionsExtension != null)
                {
                    AlarmDisplayMode? displayMode =
                        alarmWorkspaceOptionsExtension["AlarmDisplayMode"] as AlarmDisplayMode?;

                    if (displayMode != null && displayMode.GetValueOrDefault() == AlarmDisplayMode.Immediate)
                    {
                        if (!m_workspace.Monitors.Select(monitor => monitor.ActivePage).OfType<IMapPage>().Any())
                        {
                            AlarmItem alarm = alarms.LastOrDefault();
                            if (alarm != null)
                            {
                                Host.FindAndZoomOnEntity(alarm.UniqueId, alarm.ToFields(), true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each map item at most one alarm. Alarms are visited newest trigger time first, and
        /// an item already in activeItemViews is skipped. So an item matching alarm A at 10:00 and
        /// alarm B at 10:05 is claimed by B, and A is ignored for that item.
        /// </summary>
        public void DisplayAlarms(List<AlarmItem> alarms)
        {
            var activeItemViews = new Dictionary<MapItem, FieldsCollection>();

            // Order the alarms by date, so the most recent overwrite the oldest
            foreach (AlarmItem alarmItem in alarms.OrderByDescending(o => o.TriggerTime).ToList())
            {
                FieldsCollection alarmFields = alarmItem.ToFields();
                // Alarms whose entity the entity manager cannot resolve are skipped entirely.
                if (m_workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmItem.UniqueId) != null && Host != null)
                {
                    foreach (IMapObjectView itemView in Host.GetViews().Where(x => x.Visibility == Visibility.Visible))
                    {
                        MapItem mapItem = itemView as MapItem;
                        // Only visible, unclustered MapItems that accept this alarm's fields
                        // qualify.
                        if (mapItem != null && !activeItemViews.ContainsKey(mapItem) && mapItem.SupportsEvent(alarmFields) && !itemView.IsClustered)
                        {
                            // Items whose links box is open are left untouched, so the box keeps
                            // its content.
                            if ((!(mapItem is ILinksItem)) || (!((ILinksItem)mapItem).IsLinksBoxOpen))
                            {
                                var alarm = mapItem as IAlarmSupport;
                                if (alarm != null)
                                {
                                    // The alarm state is set during collection, before
                                    // ProcessEvent decides whether a tile is shown.
                                    alarm.AlarmState = alarmItem.State;
                                }

                                activeItemViews.Add(mapItem, alarmFields);
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<MapItem, FieldsCollection> pair in activeItemViews)
            {
                var content = pair.Value;
                var item = pair.Key;
                // A tile is shown, and forced, only when the item accepts the alarm fields in
                // ProcessEvent.
                if (item.ProcessEvent(content))
                {
                    DisplayNotification(item, content, true);
                }
            }
        }

        /// <summary>
        /// Once the alarm's entity resolves, every visible view with a tile has it hidden, and
        /// every non-clustered item has its alarm deactivated, whether or not it matched this
        /// alarm. UpdateAlarmsNotifications redraws the remaining alarms right after.
        /// </summary>
        private void RemoveAlarmContent(AlarmItem alarmItem)
        {
            if (m_workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmItem.UniqueId) != null && Host != null)
            {
                foreach (var itemView in Host.GetViews().Where(x => x.Visibility == Visibility.Visible))
                {
                    if (Host.HasTile(itemView))
                    {
                        Host.HideTile(itemView, true);
                    }

                    if (itemView is MapItem item && !itemView.IsClustered)
                    {
                        (item as IAlarmSupport)?.DeactivateAlarm();
                    }
                }
            }
        }

        /// <summary>
        /// Host is dereferenced without a check, so callers must have a host set, as
        /// ProcessAlarmSnoozedEvent ensures. Ids not found in the list are ignored.
        /// </summary>
        public void SnoozeAlarms(List<int> alarms)
        {
            foreach (int alarmId in alarms)
            {
                lock (m_alarmsLock)
                {
                    AlarmItem alarmItem = m_activeAlarms.Find(a => a.Id == alarmId);
                    if (alarmItem != null)
                    {
                        // Fields are computed once per alarm and used to find every item showing
                        // it.
                        FieldsCollection alarmFields = alarmItem.ToFields();
                        if (m_workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmItem.UniqueId) != null)
                        {
                            foreach (var itemView in Host.GetViews())
                            {
                                if (itemView is MapItem mapItem && mapItem.SupportsEvent(alarmFields))
                                {
                                    // Remove notification and stop blinking animation
                                    if (Host.HasTile(itemView))
                                    {
                                        Host.HideTile(itemView, false);
                                    }

                                    Host.HideNotification(itemView);

                                    if (mapItem is IAlarmSupport alarm)
                                    {
                                        alarm.DeactivateAlarm();
                                    }

                                    // Removes this alarm's fields from the item, so the item no
                                    // longer holds the snoozed alarm's data.
                                    mapItem.ClearFields(alarmFields);
                                }
                            }
                        }

                        // Removed even when the entity lookup fails, so a later redraw never shows
                        // the snoozed alarm again.
                        m_activeAlarms.RemoveAll(a => a.Id == alarmId);
                    }
                }
            }
        }

        /// <summary>
        /// Method invoked when the is any change in the alarm list.
        /// </summary>
        /// <param name="alarmItems">List of currently the active alarms.</param>
        private void UpdateAlarms(List<AlarmItem> alarmItems)
        {
            // Skip if the license is not valid
            if (!IsStandardLicenseValid)
            {
                return;
            }

            // For each changed alarm whose entity resolves, its fields and notification are
            // cleared from the matching items. Then, in the list, an acknowledged alarm is removed
            // and any other state replaces the stored entry in place. Alarms not already in the
            // list are never added. Example: list [1 Active, 2 Active], alarm 1 becomes
            // Acknowledged, the list becomes [2], and alarm 2 is redrawn.
            foreach (AlarmItem alarm in alarmItems)
            {
                FieldsCollection alarmFields = alarm.ToFields();

                if (m_workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarm.UniqueId) != null)
                {
                    foreach (var o in Host.GetViews())
                    {
                        if (o is MapItem item && item.SupportsEvent(alarmFields))
                        {
                            item.ClearFields(alarmFields);

                            Host.HideNotification(o);

                            // Items that are selected are passed to SelectItem again after their
                            // fields were cleared.
                            if (o.IsSelected)
                            {
                                Host.SelectItem(o);
                            }
                        }
                    }

                    lock (m_alarmsLock)
                    {
                        int index = m_activeAlarms.FindIndex(a => a.Id == alarm.Id);
                        if (index != -1)
                        {
                            if (alarm.State == AlarmState.Acknowledged)
                            {
                                m_activeAlarms.RemoveAt(index);
                            }
                            else
                            {
                                m_activeAlarms[index] = alarm;
                            }
                        }
                    }
                }
            }

            // Redraws every remaining active alarm, not just the changed ones.
            lock (m_alarmsLock)
            {
                DisplayAlarms(m_activeAlarms);
            }
        }

        /// <summary>
        /// Events call this with force false; alarm redraws pass true.
        /// </summary>
        public void DisplayNotification(IMapObjectView view, FieldsCollection content, bool force = false)
        {
            // Add alarm notification
            Host.DisplayNotificationTileContent(view, content, force);
        }

        /// <summary>
        /// Finds alarms held locally that the service no longer lists, reloads the list from the
        /// service, and then, at SystemIdle (the lowest dispatcher priority), removes the stale
        /// content and redraws. Example: local [A, B, C] and service [B, C, D] means A is removed
        /// and B, C, D are drawn.
        /// </summary>
        public void UpdateAlarmsNotifications()
        {
            if (m_alarmService == null)
            {
                return;
            }

            // Skip if the license is not valid
            if (!IsStandardLicenseValid)
            {
                return;
            }

            var alarmsToRemove = new List<AlarmItem>();

            lock (m_alarmsLock)
            {
                // Except compares by AlarmItem equality, so alarms still present on the service
                // are kept.
                alarmsToRemove = m_activeAlarms.Except(m_alarmService.ActiveAlarms).ToList();
            }

            RefreshAlarms();

            Action dispatchAction = () =>
            {
                foreach (AlarmItem alarm in alarmsToRemove)
                {
                    RemoveAlarmContent(alarm);
                }

                lock (m_alarmsLock)
                {
                    DisplayAlarms(m_activeAlarms);
                }
            };

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, dispatchAction);
        }

        /// <summary>
        /// Invoked when an alarm is recieved
        /// </summary>
        /// <param name="e">Alarm event args</param>
        private void ProcessAlarmReceivedEvents(AlarmReceivedEventArgs e)
        {
            // Without a host or licence, new alarms are not even added to the list.
            if (Host == null || IsStandardLicenseValid == false)
            {
                return;
            }

            // True only when the batch brought at least one alarm not already held, so a repeated
            // delivery of known alarms never moves the view.
            bool prevAlarms = false;

            lock (m_alarmsLock)
            {
                foreach (AlarmItem alarm in e.Alarms)
                {
                    if (!m_activeAlarms.Contains(alarm))
                    {
                        m_activeAlarms.Add(alarm);
                        prevAlarms = true;
                    }
                }
            }

            if (prevAlarms && AllowCenterOnAlarm)
            {
                CenterAutomaticallyOnAlarms(e.Alarms);
            }

            // The whole batch is drawn, including alarms that were already known.
            DisplayAlarms(e.Alarms);
        }

        /// <summary>
        /// Invoked when an alarm is snoozed
        /// </summary>
        /// <param name="e">Alarm event args</param>
        private void ProcessAlarmSnoozedEvent(AlarmSnoozedEventArgs e)
        {
            if (Host != null)
            {
                SnoozeAlarms(e.Alarms);
            }
        }

        /// <summary>
        /// Invokes when there is any change in the state of the alarms.
        /// </summary>
        /// <param name="e">Alarm state event args</param>
        private void ProcessAlarmStateChangedEvent(AlarmStateChangedEventArgs e)
        {
            // A copy of the event's alarms is passed on.
            ChangeAlarmsState(e.Alarms.ToList());
        }

        /// <summary>
        /// Invoked when the state of th alarms changes
        /// </summary>
        /// <param name="alarms">List of alarms with the state change</param>
        private void ChangeAlarmsState(List<AlarmItem> alarms)
        {
            if (Host != null)
            {
                UpdateAlarms(alarms);
            }
        }
        /// <summary>
        /// Method invoked when a new event is received.
        /// </summary>
        /// <param name="events">Set of new events</param>
        private void ProcessEvents(IEnumerable<EventBox> events)
        {
            // Ignores batches dispatched after disposal or while no host is attached.
            if (IsDisposed || Host == null)
            {
                return;
            }

            IMapHost container = Host;

            if (container == null)
            {
                return;
            }

            foreach (EventBox eventBox in events)
            {
                var content = eventBox.Fields;

                // The event type and subtype decide whether the event service allows a tile.
                var type = content.GetValueOrDefault<EventType>("EventType");
                var subType = content.GetValueOrDefault<int>("EventSubType");

                if (type == EventType.CustomEvent)
                {
                    // For custom events the subtype is replaced by CustomEventID. For example, a
                    // custom event with id 7 is checked as EventTypeData(CustomEvent, 7).
                    subType = content.GetValueOrDefault<int>("CustomEventID");
                }

                if (m_eventService != null && m_eventService.CanBeDisplayedInTile(new EventTypeData(type, subType)))
                {
                    foreach (var itemView in container.GetViews())
                    {
                        if (itemView is MapItem item && item.SupportsEvent(content) && item.Visibility == Visibility.Visible)
                        {
                            // Items that already show an alarm notification keep it; the event
                            // only updates their stored fields.
                            if (!container.HasAlarmNotification(itemView))
                            {
                                // Don't show notifications for the fields that we have recently displayed.
                                // This happens mainly when the user opens a new map page: since FieldZero
                                // uses the "old" fields from when this map page was closed, they will re-appear
                                // when the page is open again. We need to ignore them for a few seconds.
                                if (item.MapObject.Fields != null)
                                {
                                    // An item whose stored timestamp is within one second of
                                    // UtcNow is skipped. A value 0.4 s old is skipped, while one 3
                                    // s old is processed. The continue also skips the
                                    // stored-fields update below.
                                    var eventTimestamp = item.MapObject.Fields.GetValueOrDefault<DateTime>("EventTimestamp");
                                    var age = DateTime.UtcNow - eventTimestamp;
                                    if (age <= TimeSpan.FromSeconds(1))
                                    {
                                        continue;
                                    }
                                }

                                item.ProcessEvent(content);

                                // Add notification
                                DisplayNotification(itemView, content);
                            }
                            // Update the last fields. This information will be used in OpenItemLinks.
                            item.MapObject.Fields = content;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while monitoring is disabled and the filter is null.
        /// </summary>
        public void ClearEntityMonitorFilter()
        {
            m_entityMonitorFilter?.Clear();
        }

        /// <summary>
        /// Collects the entity ids shown on the host: linked children of clusters when
        /// MonitorClusteredEntities is set, plus the EntityId of any identity item other than
        /// Guid.Empty. It prefetches health information for them and adds them to the filter. The
        /// filter only grows here; ids from earlier hosts stay in it.
        /// </summary>
        public void UpdateEntityMonitorFilter()
        {
            if (Host != null && m_entityMonitorFilter != null)
            {
                var mapObjects = Host.GetViews();
                var guidToMonitor = new HashSet<Guid>();

                foreach (var item in mapObjects)
                {
                    if (item is Cluster cluster && MonitorClusteredEntities)
                    {
                        foreach (var child in cluster.Items)
                        {
                            if (child.Link.HasValue)
                            {
                                if (!guidToMonitor.Contains(child.Link.Value))
                                {
                                    guidToMonitor.Add(child.Link.Value);
                                }
                            }
                        }
                    }

                    // This is a separate check, not an else branch, so one view can be tested as
                    // both a cluster and an identity item.
                    if (item is IIdentityItem)
                    {
                        var identityItem = item as IIdentityItem;
                        if (identityItem.EntityId != Guid.Empty && !guidToMonitor.Contains(identityItem.EntityId))
                        {
                            guidToMonitor.Add(identityItem.EntityId);
                        }
                    }
                }

                // The prefetch for the collected ids runs within this using block, before the ids
                // are added to the filter.
                using (var prefetch = new PrefetchEntities(m_workspace.Proxy, PrefetchDetailsLevel.HealthInformation))
                {
                    prefetch.AddRange(guidToMonitor);
                }

                m_entityMonitorFilter.AddRange(guidToMonitor);
            }
        }

        #region Event Registration

        /// <summary>
        /// Paired with UnsubscribeEventService in Dispose, which removes the same method groups.
        /// </summary>
        private void SubscribeEventService()
        {
            if (m_eventService != null)
            {
                m_eventService.EventMonitored += OnEventServiceEventMonitored;
                m_eventService.EventReceived += OnEventServiceEventReceived;
            }
        }

        private void UnsubscribeEventService()
        {
            if (m_eventService != null)
            {
                m_eventService.EventMonitored -= OnEventServiceEventMonitored;
                m_eventService.EventReceived -= OnEventServiceEventReceived;
            }
        }

        /// <summary>
        /// Called only when the licence is valid; Dispose unsubscribes the same three handlers.
        /// </summary>
        private void SubscribeAlarmService()
        {
            if (m_alarmService != null)
            {
                m_alarmService.AlarmStateChanged += OnAlarmServiceAlarmStateChanged;
                m_alarmService.AlarmReceived += OnAlarmServiceAlarmReceived;
                m_alarmService.AlarmSnoozed += OnAlarmServiceAlarmSnoozed;
            }
        }

        private void UnsubscribeAlarmService()
        {
            if (m_alarmService != null)
            {
                m_alarmService.AlarmStateChanged -= OnAlarmServiceAlarmStateChanged;
                m_alarmService.AlarmReceived -= OnAlarmServiceAlarmReceived;
                m_alarmService.AlarmSnoozed -= OnAlarmServiceAlarmSnoozed;
            }
        }

        #endregion
    }
}
