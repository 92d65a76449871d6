/*
 * Collects the timeline events for one camera's recorded playback from a set of providers and
 * exposes them as sorted collections, plus notifications about them. Providers come either from
 * workspace components or from a single provider passed in. LaunchQuery sends a query to the
 * providers that need it. Providers report back through QueryResult, QueryCompleted and
 * EventsCleared handlers, which move the work onto the dispatcher thread. There InsertEvent files
 * each item as video cache, blocking range, sequence or point event, and point events are also
 * indexed by whole minute. Setting CurrentTime uses that index to pick the nearest event.
 * SeekEvents waits on a worker thread until every seeking provider completes or the timeout
 * passes, then raises EventsSeeked. Initialize(IWorkspace) must run before LaunchQuery, because
 * LaunchQuery reads Proxy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Timeline.Events;
using Lantedor.Platform.Windows.Controls.Timeline.Query;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Data.Diagnostics;


namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>
    /// Derives from DependencyObject so that CameraTimeZone can be a dependency property. This ties
    /// the instance to its dispatcher thread, which is why provider and proxy callbacks are
    /// marshalled through Dispatcher before they touch state.
    /// </summary>
    public sealed class PlaybackTimelinePresenter : DependencyObject, IEventLauncherSynchronize, IDisposable
    {
        /// <summary>
        /// Milliseconds that the SeekEvents worker waits for all seeking providers to complete.
        /// When it elapses, EventsSeeked is raised anyway.
        /// </summary>
        private const int QueryTimeout = 8000;

        /// <summary>
        /// Set to DateTime.UtcNow each time a provider delivers results, before they are
        /// marshalled. MinValue means no result has arrived yet. UpdateQueriedPart uses it to cut
        /// QueriedEnd.
        /// </summary>
        private DateTime m_dtQueryReceivedTime = DateTime.MinValue;
        /// <summary>
        /// Taken by reflection from the query's Entity property, or Guid.Empty if there is none. It
        /// selects the camera whose time zone is applied and whose invalidations are followed.
        /// </summary>
        private Guid m_guidEntity;
        /// <summary>
        /// Copies only the ticks and stamps the value as Utc without converting it, so a 10:00
        /// Local query start is stored as 10:00 Utc.
        /// </summary>
        private DateTime m_dtStartTime;
        private DateTime m_dtEndTime;

        private DateTime m_dtCurrentTime;
        private ITimelineEvent m_objCurrentEvent;

        /// <summary>
        /// The four collections below are filled only through InsertEvent. An item lands in exactly
        /// one of them, depending on its type and duration.
        /// </summary>
        private readonly ObservableCollection<ITimelineEvent> m_colEvents = new ObservableCollection<ITimelineEvent>();
        private readonly ObservableCollection<ITimelineEvent> m_colSequences = new ObservableCollection<ITimelineEvent>();
        private readonly ObservableCollection<ITimelineEvent> m_colVideoCache = new ObservableCollection<ITimelineEvent>();
        private readonly ObservableCollection<ITimelineEvent> m_colBlocking = new ObservableCollection<ITimelineEvent>();
        private readonly List<ITimelineProvider> m_providers = new List<ITimelineProvider>();
        /// <summary>
        /// Index of point events only, keyed by whole-minute count (see GetTotalMinutes). Within
        /// one key, events stay in insertion order rather than time order. GetNearEvents,
        /// GetNextEvent and GetPreviousEvent depend on this index, and OnProviderEventsCleared
        /// drops keys whose list becomes empty.
        /// </summary>
        private readonly SortedList<double, List<ITimelineEvent>> m_lstEvents = new SortedList<double, List<ITimelineEvent>>();

        /// <summary>
        /// Views over m_colEvents and m_colSequences. They start sorted by Priority, and
        /// EnablePrioritySorting changes that.
        /// </summary>
        private readonly ListCollectionView m_eventsView;
        private readonly ListCollectionView m_sequencesView;

        /// <summary>
        /// Identifiers of providers whose seeking query has not completed yet. When the last one is
        /// removed in OnProviderQueryCompleted, m_seekingMutex is set, which releases the
        /// SeekEvents worker.
        /// </summary>
        private readonly List<Guid> m_seekingProviders = new List<Guid>();
        private readonly AutoResetEvent m_seekingMutex = new AutoResetEvent(false);

        /// <summary>
        /// Defaults to TimeZoneInfo.Local. The change callback raises CameraTimeZoneChanged, and it
        /// fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty CameraTimeZoneProperty = DependencyProperty.Register("CameraTimeZone",
                                   typeof(TimeZoneInfo), typeof(PlaybackTimelinePresenter), new PropertyMetadata(TimeZoneInfo.Local, OnPropertyCameraTimeZoneChanged));
        public event EventHandler CameraTimeZoneChanged;
        public event EventHandler CurrentEventChanged;
        public event EventHandler<EventApproachingEventArgs> EventsApproaching;
        public event EventHandler<PlaybackEventReceivedEventArgs> EventsReceived;
        public event EventHandler QueriedPartChanged;
        public event EventHandler VideoCacheChanged;
        public event EventHandler BlockingRangesChanged;
        public event EventHandler<PlaybackEventsClearedEventArgs> EventsCleared;
        public event EventHandler<PlaybackEventsSeekedEventArgs> EventsSeeked;

        /// <summary>
        /// Gets camera time zone.
        /// </summary>
        public TimeZoneInfo CameraTimeZone
        {
            get
            {
                return (TimeZoneInfo)GetValue(CameraTimeZoneProperty);
            }
            private set
            {
                SetValue(CameraTimeZoneProperty, value);
            }
        }

        public ITimelineEvent CurrentEvent
        {
            get { return m_objCurrentEvent; }
            // Raises CurrentEventChanged only when the reference changes, so setting an equal but
            // distinct instance still notifies.
            private set
            {
                if (!ReferenceEquals(value, m_objCurrentEvent))
                {
                    m_objCurrentEvent = value;
                    if (CurrentEventChanged != null)
                    {
                        CurrentEventChanged(this, EventArgs.Empty);
                    }
                }
            }
        }


        public DateTime CurrentTime
        {
            get { return m_dtCurrentTime; }
            // Each real change recomputes CurrentEvent and may raise EventsApproaching, through
            // OnCurrentTimechanged.
            set
            {
                if (value != m_dtCurrentTime)
                {
                    m_dtCurrentTime = value;
                    OnCurrentTimechanged();
                }
            }
        }

        public ListCollectionView Events
        {
            get { return m_eventsView; }
        }

        /// <summary>
        /// SeekEvents sets this to true and OnEventsSeeked sets it back to false. While it is true,
        /// UpdateQueriedPart stays silent and OnProviderQueryCompleted counts completions for the
        /// seek.
        /// </summary>
        public bool IsSeekingEvents { get; set; }

        public ListCollectionView Sequences
        {
            get { return m_sequencesView; }
        }

        /// <summary>
        /// The underlying sequence collection, in insertion order, without the Priority sort that
        /// the Sequences view applies.
        /// </summary>
        public IList<ITimelineEvent> SequencesNotSorted
        {
            get { return m_colSequences; }
        }

        public IList<ITimelineEvent> VideoCache
        {
            get { return m_colVideoCache; }
        }

        public IList<ITimelineEvent> Blocking
        {
            get { return m_colBlocking; }
        }

        public DateTime StartTime
        {
            get
            {
                return m_dtStartTime;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return m_dtEndTime;
            }
        }

        /// <summary>
        /// Static, so it is shared by every presenter. Any log on sets it, and the next LaunchQuery
        /// on any instance uses it once and then clears it.
        /// </summary>
        public static bool ForceRefresh { get; set; }

        public List<ITimelineProvider> Providers
        {
            get { return m_providers; }
        }

        /// <summary>
        /// QueriedStart and QueriedEnd change only through UpdateQueriedPart. A MinValue argument
        /// there keeps the previous bound.
        /// </summary>
        public DateTime QueriedStart { get; private set; }

        public DateTime QueriedEnd { get; private set; }

        public IDatastoreProxy Proxy { get; private set; }

        public IWorkspace Workspace { get; private set; }

        public DateTime QueryReceivedTime
        {
            get { return m_dtQueryReceivedTime; }
        }

        #region IEventLauncherSynchronize Members

        public bool EnablePrioritySorting
        {
            // True adds one more Priority sort description to both views. False removes every sort
            // description, including the one the constructor adds, so the views then show
            // insertion order.
            set
            {
                if (value)
                {
                    m_eventsView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
                    m_sequencesView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
                }
                else
                {
                    m_eventsView.SortDescriptions.Clear();
                    m_sequencesView.SortDescriptions.Clear();
                }
            }
        }

        public bool Synchronize
        {
            // Always false, whatever the sorting setting.
            get { return false; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Public constructor.
        /// </summary>
        public PlaybackTimelinePresenter()
        {
            // Each view gets the same ascending Priority sort, which lower priorities list first.
            m_eventsView = new ListCollectionView(m_colEvents);
            m_eventsView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));

            m_sequencesView = new ListCollectionView(m_colSequences);
            m_sequencesView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
        }

        #endregion

        #region Operations

        /// <summary>
        /// Initialize the presenter.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Proxy events are subscribed before the providers are built, and both steps depend on
            // the workspace given here.
            Workspace = workspace;
            Proxy = workspace.Proxy;

            SubscribeProxy();

            CreateProviders();
        }

        /// <summary>
        /// Initialize the presenter with one provider.
        /// </summary>
        /// <param name="provider">The timeline provider.</param>
        public void Initialize(ITimelineProvider provider)
        {
            // Replaces the whole provider list with this one provider and registers its identifier
            // as seeking. A QueryCompleted from it during a seek can then signal the seek worker.
            m_seekingProviders.Clear();

            ManuallyCreateProvider(provider);
            m_seekingProviders.Add(provider.Identifier);
        }

        /// <summary>
        /// Destroys the presenter related to one provider.
        /// </summary>
        /// <param name="provider">The timeline provider.</param>
        public void Destroy(ITimelineProvider provider)
        {
            // Clears the provider list and detaches only the given provider. Point events, video
            // cache and blocking ranges are left in place, and only sequences are emptied.
            m_seekingProviders.Clear();

            ManuallyDestroyProvider(provider);

            SequencesNotSorted.Clear();
        }

        /// <summary>
        /// Clear cache for all providers.
        /// </summary>
        public void ClearProvidersCache()
        {
            foreach (var provider in Providers)
            {
                provider.ClearCache();
            }
        }

        /// <summary>
        /// Clear video cache.
        /// </summary>
        public void ClearVideoCache()
        {
            // The change notification is raised even when the collection was already empty.
            m_colVideoCache.Clear();
            OnVideoCacheChanged();
        }

        /// <summary>
        /// Clear blocking events.
        /// </summary>
        public void ClearBlocking()
        {
            m_colBlocking.Clear();
            OnBlockingRangesChanged();
        }

        /// <summary>
        /// Insert an event.
        /// </summary>
        /// <param name="timelineEvent">The event to be inserted.</param>
        public void InsertEvent(ITimelineEvent timelineEvent)
        {
            // Video cache and blocking events are tested before IsSequence, so they are never
            // filed as sequences even when they have a duration. Those three collections accept
            // duplicates, while point events below are checked with Contains.
            if (IsVideoCacheEvent(timelineEvent))
            {
                m_colVideoCache.Add(timelineEvent);
            }
            else if (IsBlockingEvent(timelineEvent))
            {
                m_colBlocking.Add(timelineEvent);
            }
            else if (IsSequence(timelineEvent))
            {
                m_colSequences.Add(timelineEvent);
            }
            else
            {
                // A point event at 10:03:45 goes under the key for minute 10:03, together with
                // every other event in that minute.
                double rounded = GetTotalMinutes(timelineEvent.EventTime);
                List<ITimelineEvent> colEvent;
                if (!m_lstEvents.TryGetValue(rounded, out colEvent))
                {
                    colEvent = new List<ITimelineEvent>();
                    m_lstEvents.Add(rounded, colEvent);
                }
                if (!colEvent.Contains(timelineEvent))
                {
                    colEvent.Add(timelineEvent);
                }

                if (!m_colEvents.Contains(timelineEvent))
                {
                    m_colEvents.Add(timelineEvent);
                }
            }
        }

        /// <summary>
        /// Insert an event and notify animator(to inform of a newly received events which are not yet fetched at all).
        /// </summary>
        /// <param name="timelineEvent">The event to be inserted.</param>
        public void InsertEventAndNotify(ITimelineEvent timelineEvent)
        {
            InsertEvent(timelineEvent);
            var events = new List<ITimelineEvent> { timelineEvent };
            OnEventsReceived(events);
        }

        /// <summary>
        /// Insert custom event on timeline and notify animator.
        /// </summary>
        /// <param name="timelineEvent">The event to be inserted.</param>
        public void InsertCustomEventAndNotify(ITimelineEvent timelineEvent)
        {
            // The event is also remembered as a custom bookmark, so OnProviderEventsCleared
            // removes it whenever any provider clears events. RefreshEvents then asks the sequence
            // providers to reload.
            InsertEventAndNotify(timelineEvent);
            lock (m_customTimelineBookmarkEvents)
            {
                m_customTimelineBookmarkEvents.Add(timelineEvent);
            }
            RefreshEvents();
        }


        /// <summary>
        /// Determines whether specified timeline event has a duration or not.
        /// </summary>
        /// <param name="timelineEvent">The timeline event.</param>
        /// <returns><see langword="true"/> if the specified timeline event has a duration; otherwise, <see langword="false"/>.</returns>
        public static bool IsSequence(ITimelineEvent timelineEvent)
        {
            // Any non-zero duration counts, negative ones included. Only point events (zero
            // duration) reach the minute index.
            return timelineEvent.Duration != TimeSpan.Zero;
        }

        /// <summary>
        /// Determines whether specified timeline event is a "VideoCache" event or not.
        /// </summary>
        /// <param name="timelineEvent">The timeline event.</param>
        /// <returns><see langword="true"/> if the specified timeline event is a "VideoCache" event; otherwise, <see langword="false"/>.</returns>
        public static bool IsVideoCacheEvent(ITimelineEvent timelineEvent)
        {
            return timelineEvent is VideoCacheEvent;
        }

        /// <summary>
        /// Determines whether specified timeline event is a "Blocking" event or not.
        /// </summary>
        /// <param name="timelineEvent">The timeline event.</param>
        /// <returns><see langword="true"/> if the specified timeline event is a "Blocking" event; otherwise, <see langword="false"/>.</returns>
        public static bool IsBlockingEvent(ITimelineEvent timelineEvent)
        {
            return timelineEvent is BlockingEvent;
        }

        /// <summary>
        /// Refresh sequences.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="start">The start date.</param>
        /// <param name="end">The end date.</param>
        /// <param name="archiveSources">The archive sources</param>
        public void RefreshSequences(Guid camera, DateTime start, DateTime end, IList<Guid> archiveSources)
        {
            // Only providers that implement IAcceptSequences are asked. The others are skipped.
            foreach (IAcceptSequences provider in Providers.OfType<IAcceptSequences>())
            {
                provider.ForceRefreshSequences(camera, start, end, archiveSources);
            }
        }

        /// <summary>
        /// Sets the date time constraint to all the timeline providers that are a constraint provider
        /// </summary>
        public void SetDateTimeConstraint(DateTime startConstraint, DateTime endConstraint)
        {
            // Each provider is wrapped in its own try, so one that throws does not stop the
            // constraint from reaching the rest.
            foreach (ITimelineProvider provider in Providers)
            {
                try
                {
                    if (provider is ITimelineConstraintsProvider)
                    {
                        (provider as ITimelineConstraintsProvider).StartConstraint = startConstraint;
                        (provider as ITimelineConstraintsProvider).EndConstraint = endConstraint;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sets the sequence constraint to all the timeline providers that are a constraint provider
        /// </summary>
        public void SetSequenceConstraint(DateTime startSequence, DateTime endSequence)
        {
            // Same per-provider exception handling as SetDateTimeConstraint, applied to the
            // sequence constraint pair.
            foreach (ITimelineProvider provider in Providers)
            {
                try
                {
                    if (provider is ITimelineConstraintsProvider)
                    {
                        (provider as ITimelineConstraintsProvider).StartSequenceConstraint = startSequence;
                        (provider as ITimelineConstraintsProvider).EndSequenceConstraint = endSequence;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Launch query on all providers
        /// </summary>
        /// <param name="query">The query</param>
        public void LaunchQuery(ITimelineEventsQuery query)
        {
            // A normal, non-seeking query.
            LaunchQuery(query, false);
        }

        /// <summary>
        /// Launch query on all providers
        /// </summary>
        /// <param name="query">The query</param>
        /// <param name="isSeekingEvents"><b>true</b> if this query is used to seek the next event or <b>false</b> otherwise.</param>
        public void LaunchQuery(ITimelineEventsQuery query, bool isSeekingEvents)
        {
            // Runs outside any try, so a query whose Entity property is not a Guid makes
            // LaunchQuery throw before any provider is touched.
            m_guidEntity = RetrieveEntityGuid(query);
            m_dtStartTime = new DateTime(query.Start.Ticks, DateTimeKind.Utc);
            m_dtEndTime = new DateTime(query.End.Ticks, DateTimeKind.Utc);

            var selectedProviders = new List<ITimelineProvider>();

            // A provider is selected only if it supports the query, needs a refresh (or
            // ForceRefresh is set), and, for seeks, can seek events. Providers that do not support
            // the query are reset instead.
            foreach (ITimelineProvider provider in m_providers)
            {
                try
                {
                    if (provider.IsQuerySupported(query))
                    {
                        if ((ForceRefresh || provider.NeedsRefresh(query)) && (!isSeekingEvents || provider.CanSeekEvents))
                        {
                            selectedProviders.Add(provider);
                        }
                    }
                    else
                    {
                        provider.Reset();
                    }
                }
                catch
                {
                    // Intentionally left empty
                }
            }

            // Cleared after selection even if nothing was selected, so a forced refresh applies to
            // one query only.
            ForceRefresh = false;

            // With no provider selected, nothing below runs: the time zone, queried part and
            // CurrentEvent stay as they were. A seek then ends only when QueryTimeout elapses.
            if (selectedProviders.Count == 0)
            {
                return;
            }

            // Passing MinValue keeps QueriedStart and QueriedEnd. The call still reapplies the
            // received-time cut and raises QueriedPartChanged.
            if (!isSeekingEvents)
            {
                UpdateQueriedPart(DateTime.MinValue, DateTime.MinValue);
            }

            IBOCamera cam = Proxy.EntityManager.GetEntity<IBOCamera>(m_guidEntity);
            // Time zones are compared by Id, so an equal zone does not trigger
            // CameraTimeZoneChanged.
            if (cam != null && CameraTimeZone.Id != cam.TimeZone.Id)
            {
                CameraTimeZone = cam.TimeZone;
            }

            // Cleared before new results arrive. The next CurrentTime change picks an event from
            // the refreshed index.
            CurrentEvent = null;

            foreach (ITimelineProvider provider in selectedProviders)
            {
                try
                {
                    provider.IsSeekingEvents = isSeekingEvents;
                    // The identifier is registered before the provider's query starts, so its
                    // QueryCompleted can be matched.
                    lock (m_seekingProviders)
                    {
                        if (isSeekingEvents && !m_seekingProviders.Contains(provider.Identifier))
                        {
                            m_seekingProviders.Add(provider.Identifier);
                        }
                    }

                    provider.LaunchQuery(query);
                }
                catch
                {
                    // Intentionally left empty
                }
            }
        }

        /// <summary>
        /// Accept a list of sequence.
        /// </summary>
        /// <param name="camera">The camera whose sequence come from.</param>
        /// <param name="start">The start of the requested range.</param>
        /// <param name="end">The end of the requested range.</param>
        /// <param name="listSequences">The list of the sequences.</param>
        public void AcceptSequences(Guid camera, DateTime start, DateTime end, List<IDateTimeRange> listSequences)
        {
            foreach (ITimelineProvider provider in Providers)
            {
                try
                {
                    // Every IAcceptSequences provider receives the same list, each within its own
                    // try.
                    IAcceptSequences sequenceProvider = provider as IAcceptSequences;
                    if (sequenceProvider != null)
                        sequenceProvider.AcceptSequences(camera, start, end, listSequences);
                }
                catch
                {
                    // Intentionally left empty
                }
            }
        }

        /// <summary>
        /// Force the recording timeline provider (IAcceptSequences) to refresh its events.
        /// Needed to update a player with no active event while a bookmark is being removed
        /// or random seek ends up at a location without events nor sequences.
        /// </summary>
        public void RefreshEvents()
        {
            // Does nothing while logged off, so no provider is asked to refresh then.
            if (Proxy.Login.IsLoggedOn)
            {
                foreach (ITimelineProvider provider in Providers)
                {
                    try
                    {
                        IAcceptSequences sequenceProvider = provider as IAcceptSequences;
                        if (sequenceProvider != null)
                            sequenceProvider.RefreshEvents();
                    }
                    catch
                    {
                        // Intentionally left empty
                    }
                }
            }
        }

        /// <summary>
        /// Resets all the providers to the proper state
        /// </summary>
        public void Reset()
        {
            foreach (var provider in Providers)
            {
                // Each provider is reset before its cache is cleared. Blocking ranges and point
                // events are kept, and only the video cache is emptied, with a notification.
                provider.Reset();
            }
            ClearProvidersCache();
            ClearVideoCache();
        }

        /// <summary>
        /// Accept a list of video cache.
        /// </summary>
        /// <param name="camera">The camera whose sequence come from.</param>
        /// <param name="videoCache">The list of the video cache.</param>
        public void AcceptVideoCache(Guid camera, List<IDateTimeRange> videoCache)
        {
            // A null list leaves the current cache untouched. An empty list clears it and still
            // raises VideoCacheChanged.
            if (videoCache == null)
                return;

            // flush existing video cache list
            m_colVideoCache.Clear();

            // merge input into the collection
            foreach (IDateTimeRange item in videoCache)
            {
                // Each range becomes a VideoCacheEvent, which InsertEvent routes to
                // m_colVideoCache.
                VideoCacheEvent videoCacheEvent = new VideoCacheEvent(Guid.Empty, camera, item.StartTime, item.EndTime);
                InsertEvent(videoCacheEvent);
            }

            OnVideoCacheChanged();
        }

        /// <summary>
        /// Accepts a list of blocking ranges.
        /// </summary>
        /// <param name="camera">The camera whose sequence come from.</param>
        /// <param name="blockingRanges">The ranges of blocked archive.</param>
        public void AcceptBlockingRanges(Guid camera, List<CameraBlockingRange> blockingRanges)
        {
            // A null list leaves the current ranges untouched. An empty list clears them and still
            // raises BlockingRangesChanged.
            if (blockingRanges == null)
                return;

            // flush existing blocking list
            m_colBlocking.Clear();

            // merge input into the collection
            foreach (CameraBlockingRange item in blockingRanges)
            {
                // The block level of each range is carried into the BlockingEvent, which
                // InsertEvent routes to m_colBlocking.
                BlockingEvent blockingEvent = new BlockingEvent(Guid.Empty, camera, item.Start, item.End, item.BlockLevel);
                InsertEvent(blockingEvent);
            }

            OnBlockingRangesChanged();
        }

        /// <summary>
        /// Seek next/previous events on a specific camera.</summary>
        /// <param name="contentGroup">The tile content in the current tile. It's can be anything(Camera, Map...) that has an IBOEntity as the identifier.</param>
        /// <param name="start">The start date of time.</param>
        /// <param name="end">The end date of time.</param>
        /// <param name="entity">The entity to retrieve the camera guid for the query filter.</param>
        public void SeekEvents(ITileContentGroup contentGroup, DateTime start, DateTime end, Guid entity)
        {
            // The flag is set and the seeking list emptied before the query starts, so only
            // providers registered by this LaunchQuery count toward completion.
            IsSeekingEvents = true;
            lock (m_seekingProviders)
            {
                m_seekingProviders.Clear();
            }

            var query = new TimelineEventsQuery(contentGroup, start, end);
            LaunchQuery(query, true);

            // The wait runs on a pool thread, so the caller and the dispatcher are not blocked.
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The return value is ignored, so completion and timeout both lead to
                // EventsSeeked.
                m_seekingMutex.WaitOne(QueryTimeout);
                // m_dtStartTime and m_dtEndTime are read when the action runs, not when the seek
                // began. A query launched in between changes the reported range.
                Action notifySeekEventsDone = () => OnEventsSeeked(m_dtStartTime, m_dtEndTime);
                if (Dispatcher.CheckAccess())
                {
                    notifySeekEventsDone();
                }
                else
                {
                    Dispatcher.BeginInvoke(notifySeekEventsDone);
                }
            });
        }

        #endregion

        #region Private

        /// <summary>
        /// Looks up Entity on the query's runtime type. With no such property it returns
        /// Guid.Empty, and with a non-Guid property it throws InvalidOperationException.
        /// </summary>
        private Guid RetrieveEntityGuid(ITimelineEventsQuery query)
        {
            Guid result = Guid.Empty;
            PropertyInfo info = query.GetType().GetProperty("Entity");
            if (info != null)
            {
                if (info.PropertyType != typeof(Guid))
                {
                    throw new InvalidOperationException();
                }

                result = (Guid)info.GetValue(query, null);
            }

            return result;
        }

        /// <summary>
        /// Subscribe to the proxy events.
        /// </summary>
        private void SubscribeProxy()
        {
            // Both the proxy and its EntityManager may be null, and in that case the matching
            // handlers are not attached.
            if (Proxy != null)
            {
                Proxy.LoggedOn += OnProxyLogOn;
                Proxy.LoggedOff += OnProxyLogOff;

                if (Proxy.EntityManager != null)
                {
                    Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                }
            }
        }

        /// <summary>
        /// Unsubscribe from the proxy events.
        /// </summary>
        private void UnsubscribeProxy()
        {
            // Detaches in the reverse order of SubscribeProxy, with the same null checks.
            if (Proxy != null)
            {
                if (Proxy.EntityManager != null)
                {
                    Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                }

                Proxy.LoggedOff -= OnProxyLogOff;
                Proxy.LoggedOn -= OnProxyLogOn;
            }
        }

        /// <summary>
        /// Subscribe to the given timeline provider.
        /// </summary>
        /// <param name="provider">The timeline provider.</param>
        private void SubscribeProvider(ITimelineProvider provider)
        {
            // These three handlers are the only path by which provider data reaches this
            // presenter.
            if (provider != null)
            {
                provider.QueryResult += OnProviderQueryResult;
                provider.QueryCompleted += OnProviderQueryCompleted;
                provider.EventsCleared += OnProviderEventsCleared;
            }
        }

        /// <summary>
        /// Unsubscribe from the given timeline provider.
        /// </summary>
        /// <param name="provider">The timeline provider.</param>
        private void UnsubscribeProvider(ITimelineProvider provider)
        {
            if (provider != null)
            {
                provider.QueryResult -= OnProviderQueryResult;
                provider.QueryCompleted -= OnProviderQueryCompleted;
                provider.EventsCleared -= OnProviderEventsCleared;
            }
        }

        /// <summary>
        /// Create the timeline providers.
        /// </summary>
        private void CreateProviders()
        {
            // Each component is cast outside the try, so a component that is not an
            // ITimelineProviderBuilder throws out of Initialize. Builder failures are traced and
            // skipped, and null providers are ignored.
            var components = Workspace.Components[Lantedor.Synergis.Common.Interfaces.Components.Components.TimelineProviderBuilder];
            foreach (var component in components)
            {
                var builder = (ITimelineProviderBuilder)component;

                try
                {
                    ITimelineProvider provider = builder.CreateProvider();
                    if (provider != null)
                    {
                        SubscribeProvider(provider);

                        m_providers.Add(provider);
                    }
                }
                catch (Exception e)
                {
                    ApplicationDiagnostic.Trace("Error occured while creating timeline provider", e);
                }
            }
        }

        /// <summary>
        /// Manually create a provider.
        /// </summary>
        /// <param name="provider">The provider to be created.</param>
        public void ManuallyCreateProvider(ITimelineProvider provider)
        {
            // Earlier providers are dropped from the list but stay subscribed, so their results
            // still reach this presenter.
            m_providers.Clear();
            SubscribeProvider(provider);
            m_providers.Add(provider);
        }

        /// <summary>
        /// Manually release all resources related to a provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        private void ManuallyDestroyProvider(ITimelineProvider provider)
        {
            // Empties the list but detaches only the given provider.
            m_providers.Clear();
            UnsubscribeProvider(provider);
        }

        /// <summary>
        /// Get events near the specified time.
        /// </summary>
        /// <param name="dt">The date.</param>
        /// <param name="nDetla">The time distance.</param>
        /// <returns>A list of events.</returns>
        public List<ITimelineEvent> GetNearEvents(DateTime dt, uint nDetla)
        {
            // The limit is 60000 ms because only the minute keys before, at and after dt are
            // scanned, which cover any window up to one minute.
            if (nDetla > 60000)
            {
                throw new ArgumentOutOfRangeException();
            }

            var lstNearEvents = new List<ITimelineEvent>();

            List<ITimelineEvent> colEvents;
            // Example: dt 10:03:58 with nDetla 5000 scans the buckets for 10:02, 10:03 and 10:04,
            // then keeps events strictly between 10:03:53 and 10:04:03.
            double currentMinute = GetTotalMinutes(dt);

            if (m_lstEvents.TryGetValue(currentMinute - 1, out colEvents))
            {
                lstNearEvents.AddRange(colEvents);
            }

            if (m_lstEvents.TryGetValue(currentMinute, out colEvents))
            {
                lstNearEvents.AddRange(colEvents);
            }

            if (m_lstEvents.TryGetValue(currentMinute + 1, out colEvents))
            {
                lstNearEvents.AddRange(colEvents);
            }

            var retVal = new List<ITimelineEvent>();
            foreach (ITimelineEvent timelineEvent in lstNearEvents)
            {
                // The comparison is strict, so an event exactly nDetla ms away is excluded.
                if (Math.Abs((dt - timelineEvent.EventTime).TotalMilliseconds) < nDetla)
                {
                    retVal.Add(timelineEvent);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get next event near a reference time. Current event will be ignored.
        /// </summary>
        /// <param name="referenceTime">The reference time.</param>
        /// <param name="currentEvent">The current event to be ignored.</param>
        /// <returns>Next event.</returns>
        public ITimelineEvent GetNextEvent(DateTime referenceTime, ITimelineEvent currentEvent)
        {
            // Keys come in ascending order, and buckets before the reference minute are skipped.
            // Inside a bucket the first match in insertion order wins, which is not always the
            // earliest in time.
            foreach (double currentMinute in m_lstEvents.Keys)
            {
                if (GetTotalMinutes(referenceTime) <= currentMinute)
                {
                    foreach (ITimelineEvent timelineEvent in m_lstEvents[currentMinute])
                    {
                        // The event must be more than 5 s after the reference. With a reference of
                        // 10:00:00, an event at 10:00:04 is skipped and one at 10:00:06 is
                        // returned.
                        if (referenceTime < (timelineEvent.EventTime - new TimeSpan(0, 0, 5)))
                        {
                            // The current event is skipped by EventTime, not by reference, so
                            // every event sharing its time is skipped too.
                            if (currentEvent == null || currentEvent.EventTime != timelineEvent.EventTime)
                            {
                                return timelineEvent;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the buckets from the newest down and each bucket from its last inserted event. It
        /// returns the first event strictly before the reference, with no 5 s margin, skipping
        /// events at the current event's time. It returns null if none is found.
        /// </summary>
        public ITimelineEvent GetPreviousEvent(DateTime referenceTime, ITimelineEvent currentEvent)
        {
            for (int i = m_lstEvents.Count - 1; i >= 0; --i)
            {
                double currentMinute = m_lstEvents.Keys[i];

                if (GetTotalMinutes(referenceTime) >= currentMinute)
                {
                    for (int j = m_lstEvents.Values[i].Count - 1; j >= 0; --j)
                    {
                        ITimelineEvent timelineEvent = m_lstEvents.Values[i][j];
                        if (referenceTime > timelineEvent.EventTime)
                        {
                            if (currentEvent == null || currentEvent.EventTime != timelineEvent.EventTime)
                            {
                                return timelineEvent;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public static double GetTotalMinutes(DateTime dt)
        {
            // The division is done on longs before the result becomes a double, so it is a whole
            // minute count. 10:03:45 and 10:03:00 give the same key, and keys for neighbouring
            // minutes differ by exactly 1.
            return dt.Ticks / TimeSpan.TicksPerMinute;
        }

        /// <summary>
        /// On camera time zone changed.
        /// </summary>
        private void OnCameraTimeZoneChanged()
        {
            if (CameraTimeZoneChanged != null)
            {
                CameraTimeZoneChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// On "CurrentTime" changed.
        /// </summary>
        private void OnCurrentTimechanged()
        {
            // Looks 5000 ms either side of the new time. With no event in range, CurrentEvent
            // becomes null and EventsApproaching is not raised.
            List<ITimelineEvent> nearEvents = GetNearEvents(m_dtCurrentTime, 5000);
            if (nearEvents.Count > 0)
            {
                ITimelineEvent selectedEvent = null;
                double minimumDelta = double.MaxValue;

                foreach (ITimelineEvent timelineEvent in nearEvents)
                {
                    // The nearest event wins. Example: at 10:00:10, events at 10:00:07 and
                    // 10:00:12 are 3 s and 2 s away, so the 10:00:12 one is chosen. On a tie the
                    // earlier one in the list stays, because the comparison is strict.
                    double dDelta = Math.Abs(timelineEvent.EventTime.Ticks - m_dtCurrentTime.Ticks);
                    if (dDelta < minimumDelta)
                    {
                        minimumDelta = dDelta;
                        selectedEvent = timelineEvent;
                    }
                }

                CurrentEvent = selectedEvent;

                // All near events are reported, not just the selected one.
                OnEventsApproaching(nearEvents);
            }
            else
            {
                CurrentEvent = null;
            }
        }

        /// <summary>
        /// On events approaching.
        /// </summary>
        /// <param name="lstEvents">The approaching events.</param>
        private void OnEventsApproaching(List<ITimelineEvent> lstEvents)
        {
            if (EventsApproaching != null)
            {
                EventsApproaching(this, new EventApproachingEventArgs(lstEvents));
            }
        }

        /// <summary>
        /// On events received.
        /// </summary>
        /// <param name="events">The received events.</param>
        private void OnEventsReceived(List<ITimelineEvent> events)
        {
            if (EventsReceived != null)
            {
                EventsReceived(this, new PlaybackEventReceivedEventArgs(events));
            }
        }

        /// <summary>
        /// On "QueriedPart" changed.
        /// </summary>
        private void OnQueriedPartChanged()
        {
            if (QueriedPartChanged != null)
            {
                QueriedPartChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On "VideoCache" changed.
        /// </summary>
        private void OnVideoCacheChanged()
        {
            if (VideoCacheChanged != null)
            {
                VideoCacheChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On "Blocking" changed.
        /// </summary>
        private void OnBlockingRangesChanged()
        {
            if (BlockingRangesChanged != null)
            {
                BlockingRangesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On events cleared.
        /// </summary>
        /// <param name="guidSourceProvider">The source provider.</param>
        /// <param name="events">The events.</param>
        private void OnEventsCleared(Guid guidSourceProvider, IList<ITimelineEvent> events)
        {
            if (EventsCleared != null)
            {
                EventsCleared(this, new PlaybackEventsClearedEventArgs(guidSourceProvider, events));
            }
        }

        ///<summary>
        ///On events seeked.
        ///</summary>
        private void OnEventsSeeked(DateTime start, DateTime end)
        {
            // Cleared before the event is raised, so handlers already see the seek as finished and
            // UpdateQueriedPart notifies again.
            IsSeekingEvents = false;

            if (EventsSeeked != null)
            {
                EventsSeeked(this, new PlaybackEventsSeekedEventArgs(start, end));
            }
        }

        private void UpdateQueriedPart(DateTime startTime, DateTime endTime)
        {
            // A MinValue argument means "keep the current bound".
            if (startTime != DateTime.MinValue)
            {
                QueriedStart = startTime;
            }
            if (endTime != DateTime.MinValue)
            {
                QueriedEnd = endTime;
            }

            // During the Query & Live transition, some extra events (generated a little after the query is received)
            // are being send. These events are not always received synchronously (depend on the server or some sequences
            // that are most in the db) so we will cut the starting Queried Time.
            if (m_dtQueryReceivedTime != DateTime.MinValue &&
                m_dtQueryReceivedTime > QueriedStart &&
                m_dtQueryReceivedTime < QueriedEnd)
            {
                // Example: queried 09:00 to 11:00 with results received at 10:30 gives QueriedEnd
                // = 10:30. A received time outside the range changes nothing.
                QueriedEnd = m_dtQueryReceivedTime;
            }

            // While seeking, the bounds are still updated but QueriedPartChanged is held back.
            if (!IsSeekingEvents)
            {
                OnQueriedPartChanged();
            }
        }

        /// <summary>
        /// Dependency property change callback. It forwards to the instance only when the sender is
        /// a presenter.
        /// </summary>
        private static void OnPropertyCameraTimeZoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlaybackTimelinePresenter presenter = d as PlaybackTimelinePresenter;
            if (presenter != null)
            {
                presenter.OnCameraTimeZoneChanged();
            }
        }

        /// <summary>
        /// Static handler that writes the static flag, so a log on seen by any presenter forces the
        /// next query on all of them.
        /// </summary>
        private static void OnProxyLogOn(object sender, LoggedOnEventArgs args)
        {
            ForceRefresh = true;
        }

        private void OnProxyLogOff(object sender, LoggedOffEventArgs args)
        {
            // Clears all collections and the minute index. The field is assigned directly, so
            // CurrentEventChanged is not raised. No collection change notifications are raised
            // either.
            Action cleanResources = () =>
                {
                    m_colEvents.Clear();
                    m_lstEvents.Clear();
                    m_colSequences.Clear();
                    m_colVideoCache.Clear();
                    m_colBlocking.Clear();
                    m_objCurrentEvent = null;
                };
            if (Dispatcher.CheckAccess())
            {
                cleanResources();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, cleanResources);
            }
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData eventUpdateData in e.Updates)
            {
                // Reacts only to a modification of the camera this presenter last queried. Any
                // other update is ignored.
                if (eventUpdateData.EntityType == EntityType.Camera && (eventUpdateData.ValidFlag & ValidFlags.Modified) == ValidFlags.Modified && eventUpdateData.EntityGuid == m_guidEntity)
                {
                    IBOCamera cam = Proxy.EntityManager.GetEntity<IBOCamera>(m_guidEntity);
                    if (cam != null)
                    {
                        // The camera is fetched on the raising thread, but the property is set
                        // through the dispatcher because it is a dependency property. The loop
                        // stops after the first match.
                        Action updateCameraTimezone = () => CameraTimeZone = cam.TimeZone;
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, updateCameraTimezone);
                        return;
                    }
                }
            }
        }

        private void OnProviderQueryCompleted(object sender, QueryCompletedEventArgs e)
        {
            // Only providers registered for the current seek count. Completions outside a seek, or
            // from unregistered providers, are ignored.
            lock (m_seekingProviders)
            {
                if (IsSeekingEvents && m_seekingProviders.Contains(e.ProviderIdentifier))
                {
                    m_seekingProviders.Remove(e.ProviderIdentifier);
                    if (m_seekingProviders.Count == 0)
                    {
                        m_seekingMutex.Set();
                    }
                }
            }
        }

        private void OnProviderQueryResult(object sender, QueryResultEventArgs e)
        {
            // Stamped on the raising thread, before marshalling, so it records arrival time rather
            // than processing time.
            m_dtQueryReceivedTime = DateTime.UtcNow;

            Action addEventInQueue = () =>
                {
                    UpdateQueriedPart(e.StartTime, e.EndTime);

                    // One copied list is both inserted and reported, so EventsReceived describes
                    // exactly what was added.
                    var lstEvents = new List<ITimelineEvent>(e.Events);

                    foreach (ITimelineEvent timelineEvent in lstEvents)
                    {
                        InsertEvent(timelineEvent);
                    }

                    OnEventsReceived(lstEvents);
                };

            // Runs inline when already on the dispatcher. Otherwise it is queued, so results from
            // a provider are applied in the order they were posted.
            if (Dispatcher.CheckAccess())
            {
                addEventInQueue();
            }
            else
            {
                Dispatcher.BeginInvoke(addEventInQueue);
            }
        }

        private void OnProviderEventsCleared(object sender, EventsClearedEventArgs e)
        {
            // Snapshots are taken on the raising thread. Every custom bookmark is appended, so a
            // clear from any provider removes all bookmarks as well.
            ITimelineEvent[] eventsItr = e.Events.ToArray();
            ITimelineEvent[] eventsItrCustom;
            lock (m_customTimelineBookmarkEvents)
            {
                eventsItrCustom = m_customTimelineBookmarkEvents.ToArray();
            }
            ITimelineEvent[] events = new ITimelineEvent[eventsItr.Length + eventsItrCustom.Length];
            eventsItr.CopyTo(events, 0);
            eventsItrCustom.CopyTo(events, eventsItr.Length);

            Action removeEvents = () =>
                {
                    foreach (ITimelineEvent timelineEvent in events)
                    {
                        // Null entries are skipped. Video cache and blocking ranges are never
                        // removed here.
                        if (timelineEvent != null)
                        {
                            m_colSequences.Remove(timelineEvent);
                            m_colEvents.Remove(timelineEvent);
                            lock (m_customTimelineBookmarkEvents)
                            {
                                m_customTimelineBookmarkEvents.Remove(timelineEvent);
                            }
                            double rounded = GetTotalMinutes(timelineEvent.EventTime);
                            List<ITimelineEvent> colEvents;
                            if (m_lstEvents.TryGetValue(rounded, out colEvents))
                            {
                                colEvents.Remove(timelineEvent);

                                // Empty minute buckets are dropped so the index holds only keys
                                // that have events.
                                if (colEvents.Count == 0)
                                {
                                    m_lstEvents.Remove(rounded);
                                }
                            }
                        }
                    }

                    // The listeners receive the combined array, bookmarks included, along with the
                    // identifier of the provider that cleared.
                    OnEventsCleared(e.ProviderIdentifier, events);
                };

            if (Dispatcher.CheckAccess())
            {
                removeEvents();
            }
            else
            {
                Dispatcher.BeginInvoke(removeEvents);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing">False if the object is being finalized by the GC.</param>
        private void Dispose(bool disposing)
        {
            // The disposing flag is not consulted, so the finalizer takes the same path. Proxy is
            // nulled so a second call skips the proxy step.
            if (Proxy != null)
            {
                UnsubscribeProxy();
                Proxy = null;
            }

            // Providers stay in the list after their handlers are detached.
            foreach (ITimelineProvider provider in Providers)
            {
                UnsubscribeProvider(provider);
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="PlaybackTimelinePresenter"/>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // No need to finalize if we just did
        }

        /// <summary>
        /// Finaliser for this object
        /// </summary>
        ~PlaybackTimelinePresenter()
        {
            // Detaches proxy and provider handlers when the object is collected without an
            // explicit Dispose.
            Dispose(false);
        }
        #endregion

        // Contains the manually added event from the timeline.
        // E.g.: bookmarks.
        private readonly List<ITimelineEvent> m_customTimelineBookmarkEvents = new List<ITimelineEvent>();
    }
}
