/*
 * Merges warnings reported per camera by several agents into one warning per event type, and
 * raises CameraWarningsForRoleChanged whenever that warning's localized text changes. Each report
 * runs through AddWarning. It resolves the entity to a camera, records or refreshes a per-agent
 * entry, and restarts that entry's one-shot expiry timer. Timers that expire, removed agents and
 * deleted cameras drop entries, and each of those paths ends in RefreshWarning, which rebuilds the
 * text and the camera list. All changes to the maps are made inside delegates pushed to the worker
 * thread, including those started by timer callbacks and entity-removal events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Lantedor.Archiver.Common.Enums;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Resources;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.HeathMonitoring
{
    /// <summary>
    /// Automatically sends a global warning from an list of warnings that were reported by an agent. Warnings automatically expire when the agent stops sending them.
    /// Warnings are grouped back by camera guid so if multiple agents report the same warning type for the same camera, only one global warning will be summited.
    /// </summary>
    public class CameraWarningGrouper : IDisposable
    {
        #region Fields

        /// <summary>
        /// Resolves reported entity ids to camera or fusion stream ids, and raises EntitiesRemoved
        /// when cameras are deleted.
        /// </summary>
        private readonly ICameraGuidFinder m_entityProvider;
        private readonly ILogger m_logger;
        /// <summary>
        /// Every change to the maps below goes through Push or PushAndBlock on this worker.
        /// </summary>
        private IBasicWorkerThread m_workerThread;
        /// <summary>
        /// Reverse index from camera to its event types, each pointing at the same
        /// EntityWarningState object held in m_activeWarningsByType; it lets camera deletion find
        /// the affected warnings without scanning every type.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<OmnicastEvent, EntityWarningState>> m_activeWarningsByEntity = new Dictionary<Guid, Dictionary<OmnicastEvent, EntityWarningState>>(FairGuidComparer.Default);
        /// <summary>
        /// Primary store: one state per event type, whose Warnings map is camera -&gt; (agent -&gt;
        /// entry).
        /// </summary>
        private readonly Dictionary<OmnicastEvent, EntityWarningState> m_activeWarningsByType = new Dictionary<OmnicastEvent, EntityWarningState>();
        /// <summary>
        /// Last retention settings each agent sent, used in the per-agent header lines of the
        /// details text.
        /// </summary>
        private readonly Dictionary<Guid, AgentConfig> m_ConfigByAgent = new Dictionary<Guid, AgentConfig>();

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised on the worker thread from RefreshWarning, only when the message or details text
        /// differs from what was last sent.
        /// </summary>
        public event EventHandler<CameraWarningsForRoleChangedEventArgs> CameraWarningsForRoleChanged;

        #endregion Events

        #region Constructors

        public CameraWarningGrouper(IBasicWorkerThread workerThread, ICameraGuidFinder entityProvider)
        {
            Guard.ArgumentNotNull(entityProvider, "entityProvider");
            Guard.ArgumentNotNull(workerThread, "workerThread");

            m_logger = GlobalLogManager.CreateInstanceLogger(this);

            m_entityProvider = entityProvider;
            m_workerThread = workerThread;

            // The subscription lives as long as the grouper; Dispose removes it.
            entityProvider.EntitiesRemoved += OnEntitiesRemoved;
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Unsubscribes first so no new removal work is queued, then blocks until the worker has
        /// disposed every timer, so no expiry callback pushes work afterwards.
        /// </summary>
        public void Dispose()
        {
            m_entityProvider.EntitiesRemoved -= OnEntitiesRemoved;

            m_workerThread.PushAndBlock(() =>
            {
                foreach (var warningState in m_activeWarningsByType.Values)
                {
                    foreach (var sourceToWarnings in warningState.Warnings.Values)
                    {
                        foreach (var warning in sourceToWarnings.Values)
                        {
                            warning.CleanupTimer.Dispose();
                        }
                    }

                    warningState.Warnings.Clear();
                }
                m_activeWarningsByEntity.Clear();
                m_activeWarningsByType.Clear();
            });
        }

        /// <summary>
        /// Deleted cameras have all their entries dropped for every event type; each affected type
        /// is then refreshed, so its camera list no longer includes them.
        /// </summary>
        private void OnEntitiesRemoved(object sender, Lantedor.EventArgs<IEnumerable<Guid>> e)
        {
            m_workerThread.Push(() =>
            {
                try
                {
                    // Example: camera C has a warning from agents A and B; both timers are
                    // disposed, C leaves that type's Warnings map and the reverse index, and the
                    // type is refreshed.
                    foreach (var deadEntity in e.Data)
                    {
                        Dictionary<OmnicastEvent, EntityWarningState> sourceToWarning;
                        if (m_activeWarningsByEntity.TryGetValue(deadEntity, out sourceToWarning))
                        {
                            List<EntityWarningState> impactedState = new List<EntityWarningState>(sourceToWarning.Count);
                            foreach (EntityWarningState state in sourceToWarning.Values)
                            {
                                Dictionary<Guid, WarningEntry> warnings;
                                if (state.Warnings.TryGetValue(deadEntity, out warnings))
                                {
                                    foreach (WarningEntry warning in warnings.Values)
                                    {
                                        warning.CleanupTimer.Dispose();
                                        // The whole camera key is removed from the type's map at
                                        // once, so every agent's entry for this camera goes with
                                        // it.
                                        state.Warnings.Remove(deadEntity);
                                        impactedState.Add(state);
                                        m_logger.TracePerformance("Removing warning {0} on camera {1} because the camera is being deleted", state.WarningType, deadEntity);
                                    }
                                }
                            }
                            m_activeWarningsByEntity.Remove(deadEntity);

                            if (impactedState.Count > 0)
                            {
                                m_logger.TraceInformation("Removing camera {0} from {1} warnings because the cam is being deleted", deadEntity, impactedState.Count);

                                foreach (EntityWarningState state in impactedState)
                                {
                                    RefreshWarning(state);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_logger.TraceWarning(ex, "Exception in OnEntitiesRemoved");
                }
            });
        }

        /// <summary>
        /// Only too-old expired file events are grouped; any other event type is ignored here.
        /// </summary>
        public void ProcessEvent(OmnicastEvent eventType, int eventValue, Guid source, Guid entity, string xmlData)
        {
            switch (eventType)
            {
                case OmnicastEvent.Application_TooOldExpiredFileFound:
                    {
                        // Each report restarts an eight-minute timer, so the warning stays up
                        // while an agent keeps reporting and clears eight minutes after its last
                        // report.
                        AddWarning(eventType, eventValue, source, entity, TimeSpan.FromMinutes(8), xmlData);
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes one agent's entries from every camera and type, disposing their timers, and
        /// refreshes only the types that actually lost an entry.
        /// </summary>
        public void RemoveSource(Guid sourceId)
        {
            m_workerThread.Push(() =>
            {
                foreach (EntityWarningState warningState in m_activeWarningsByType.Values)
                {
                    bool impacted = false;
                    foreach (Dictionary<Guid, WarningEntry> sourceToWarning in warningState.Warnings.Values)
                    {
                        WarningEntry warning;
                        if (sourceToWarning.TryGetValue(sourceId, out warning))
                        {
                            warning.CleanupTimer.Dispose();
                            sourceToWarning.Remove(sourceId);
                            impacted = true;
                        }
                    }

                    // A camera that no agent reports any more leaves the warning, as it does on expiry.
                    foreach (Guid cameraId in warningState.Warnings.Where(pair => pair.Value.Count == 0).Select(pair => pair.Key).ToList())
                    {
                        warningState.Warnings.Remove(cameraId);
                    }

                    if (impacted)
                    {
                        RefreshWarning(warningState);
                    }
                }
            });
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Runs on a timer thread, so the real work is pushed to the worker, like every other
        /// change.
        /// </summary>
        private void OnWarningExpiring(object stateObj)
        {
            m_workerThread.Push(() =>
            {
                try
                {
                    ExpirationTimerState state = (ExpirationTimerState)stateObj;
                    EntityWarningState warningState = state.WarningState;

                    Dictionary<Guid, WarningEntry> warningsPerSource;
                    WarningEntry warning;
                    // The entry may already be gone through RemoveSource or camera deletion before
                    // this queued delegate runs; in that case there is nothing to do.
                    if (!warningState.Warnings.TryGetValue(state.CameraId, out warningsPerSource) || !warningsPerSource.TryGetValue(state.SourceId, out warning))
                    {
                        return;
                    }

                    m_logger.TraceInformation("Warning {0} expired for camera {1} from agent {2}", warningState.WarningType, state.CameraId, state.SourceId);

                    warning.CleanupTimer.Dispose();
                    // The camera leaves this type's map only when no other agent still reports it.
                    if (warningsPerSource.Remove(state.SourceId) && warningsPerSource.Count == 0)
                    {
                        warningState.Warnings.Remove(state.CameraId);
                    }

                    Dictionary<OmnicastEvent, EntityWarningState> warningsPerEvents;
                    // The reverse-index link for this camera and type is dropped only once the
                    // type has no cameras left; the camera key goes when it has no types left.
                    if (m_activeWarningsByEntity.TryGetValue(state.CameraId, out warningsPerEvents) && warningState.Warnings.Count == 0)
                    {
                        warningsPerEvents.Remove(warningState.WarningType);
                        if (warningsPerEvents.Count == 0)
                        {
                            m_activeWarningsByEntity.Remove(state.CameraId);
                        }
                    }

                    RefreshWarning(warningState);
                }
                catch (Exception ex)
                {
                    m_logger.TraceWarning(ex, "Exception in OnWarningExpiring");
                }
            });
        }

        /// <summary>
        /// Does all of its work on the worker; refresh collects every reason the shown text could
        /// change, so RefreshWarning runs at most once per report.
        /// </summary>
        private void AddWarning(OmnicastEvent eventType, int eventValue, Guid source, Guid entity, TimeSpan expirationDelay, string xmlData)
        {
            m_workerThread.Push(() =>
            {
                try
                {
                    // Entities that resolve to neither a camera nor a fusion stream are dropped
                    // without a trace.
                    var cameraId = m_entityProvider.GetCameraGuid(entity);
                    if (cameraId == Guid.Empty)
                    {
                        cameraId = m_entityProvider.GetFusionStreamGuid(entity);
                        if (cameraId == Guid.Empty)
                        {
                            return;
                        }
                    }

                    EntityWarningState warningState;
                    if (!m_activeWarningsByType.TryGetValue(eventType, out warningState))
                    {
                        warningState = new EntityWarningState { WarningType = eventType };
                        m_activeWarningsByType[eventType] = warningState;
                    }

                    Dictionary<OmnicastEvent, EntityWarningState> warningsPerEvents;
                    if (!m_activeWarningsByEntity.TryGetValue(cameraId, out warningsPerEvents))
                    {
                        m_activeWarningsByEntity[cameraId] = warningsPerEvents = new Dictionary<OmnicastEvent, EntityWarningState>();
                    }
                    // Links the camera to the type's shared state so OnEntitiesRemoved can reach
                    // it.
                    warningsPerEvents[eventType] = warningState;

                    bool refresh = false;
                    Dictionary<Guid, WarningEntry> warningsPerSource;
                    // A camera's first report for this type creates its agent map; later reports
                    // only log at performance level.
                    if (!warningState.Warnings.TryGetValue(cameraId, out warningsPerSource))
                    {
                        warningState.Warnings[cameraId] = warningsPerSource = new Dictionary<Guid, WarningEntry>(FairGuidComparer.Default);
                        m_logger.TraceInformation("Camera {0} now has warning {1} (Reported by agent={2})", cameraId, eventType, source);
                    }
                    else
                    {
                        m_logger.TracePerformance("Camera {0} still has warning {1} (Reported by agent {2})", cameraId, eventType, source);
                    }

                    WarningEntry warning;
                    // A new agent entry starts with a timer that is not yet armed (Infinite due
                    // time), and it always forces a refresh because the text gains a row.
                    if (!warningsPerSource.TryGetValue(source, out warning))
                    {
                        ExpirationTimerState state = new ExpirationTimerState
                        {
                            CameraId = cameraId,
                            SourceId = source,
                            WarningState = warningState
                        };
                        warningsPerSource[source] = warning = CreateWarningEntry(eventType);
                        warning.CleanupTimer = new Timer(OnWarningExpiring, state, Timeout.Infinite, Timeout.Infinite);
                        refresh = true;
                    }

                    //Events that are changing values required a global warning update
                    refresh |= warning.LatestValue != eventValue;

                    // A changed value also forces a refresh, because LatestValue is printed in the
                    // details row.
                    warning.LatestValue = eventValue;
                    // A period of -1 ms makes the timer fire once; each report pushes that single
                    // firing eight minutes past the latest report.
                    warning.CleanupTimer.Change(expirationDelay, TimeSpan.FromMilliseconds(-1));

                    switch (eventType)
                    {
                        case OmnicastEvent.Application_TooOldExpiredFileFound:
                            {
                                try
                                {
                                    // A failure here is caught below, so the entry and timer are
                                    // kept with the settings the agent sent before.
                                    var deserialized = XmlTooOldExpiredFileFoundEvent.Deserialize(xmlData);
                                    AgentConfig config;

                                    if (!m_ConfigByAgent.TryGetValue(source, out config))
                                    {
                                        config = new AgentConfig();
                                        m_ConfigByAgent[source] = config;
                                    }

                                    // This cast succeeds because CreateWarningEntry builds this
                                    // subclass for this event type.
                                    SuspiciousRetentionWarningEntry suspiciousRetentionWarningEntry = warning as SuspiciousRetentionWarningEntry;

                                    // Changes to the agent's settings or to the day count alter
                                    // the details text, so each one forces a refresh.
                                    refresh |= config.HoursBeforeExcessRetentionAreAccepted != deserialized.HoursBeforeExcessRetentionAreAccepted;
                                    refresh |= config.AllowedExcessRetentionHours != deserialized.AllowedExcessRetentionHours;
                                    refresh |= suspiciousRetentionWarningEntry.daysExceedRetentionBy != deserialized.DaysExceedsRetentionBy;

                                    config.HoursBeforeExcessRetentionAreAccepted = deserialized.HoursBeforeExcessRetentionAreAccepted;
                                    config.AllowedExcessRetentionHours = deserialized.AllowedExcessRetentionHours;
                                    suspiciousRetentionWarningEntry.daysExceedRetentionBy = deserialized.DaysExceedsRetentionBy;
                                }
                                catch (Exception ex)
                                {
                                    m_logger.Assert(false, ex.Message);
                                }

                                break;
                            }
                    }

                    if (refresh)
                    {
                        RefreshWarning(warningState);
                    }
                }
                catch (Exception ex)
                {
                    m_logger.TraceWarning(ex, "Exception in AddWarning");
                }
            });
        }

        /// <summary>
        /// The entry type follows the event type, so that per-type data such as the day count has a
        /// place to live.
        /// </summary>
        private WarningEntry CreateWarningEntry(OmnicastEvent eventType)
        {
            switch (eventType)
            {
                case OmnicastEvent.Application_TooOldExpiredFileFound:
                    return new SuspiciousRetentionWarningEntry();

                default:
                    return new WarningEntry();
            }
        }

        /// <summary>
        /// Rebuilds the text from the current entries and raises the event only when it changed.
        /// When no cameras remain, message and details are both null, which sends one clearing
        /// notice.
        /// </summary>
        private void RefreshWarning(EntityWarningState warningState)
        {
            List<Guid> affectedCameras = warningState.Warnings.Keys.ToList();

            string localizedMessage = null;
            string localizedDetails = null;
            if (affectedCameras.Count > 0)
            {
                switch (warningState.WarningType)
                {
                    case OmnicastEvent.Application_TooOldExpiredFileFound:
                        // Message text comes from TLanguage by numeric id.
                        localizedMessage = TLanguage.GetString(268435861);

                        StringBuilder value = new StringBuilder();

                        int i = 0;
                        // i numbers every agent that has sent settings, including agents with no
                        // entry for this type, so header indexes can skip numbers.
                        foreach (var item in m_ConfigByAgent)
                        {
                            i++;
                            var agentId = item.Key;
                            var config = item.Value;

                            bool first = true;
                            foreach (var sourceIdToEntry in warningState.Warnings)
                            {
                                WarningEntry entry;
                                if (sourceIdToEntry.Value.TryGetValue(agentId, out entry))
                                {
                                    if (first)
                                    {
                                        // Literal backslash-r-backslash-n sequences in the
                                        // resource become real newlines; the header is written
                                        // once per agent, before that agent's first camera row.
                                        value.AppendLine(string.Format(TLanguage.GetString(268435862).Replace(@"\r\n", Environment.NewLine),
                                            i, agentId, config.AllowedExcessRetentionHours, config.HoursBeforeExcessRetentionAreAccepted));
                                        first = false;
                                    }
                                    // Example row: camera id, latest value 3 and days exceeded 12
                                    // give "id | 3 | 12"; "Unknown" appears when the entry is not
                                    // the retention subclass.
                                    value.AppendFormat("{0} | {1} | {2}",
                                        sourceIdToEntry.Key,
                                        entry.LatestValue,
                                        (entry as SuspiciousRetentionWarningEntry)?.daysExceedRetentionBy.ToString() ?? "Unknown");
                                    value.AppendLine();
                                }
                            }

                            value.AppendLine();
                        }

                        localizedDetails = value.ToString();

                        break;
                    default:
                        this.m_logger.Assert(false, "Missing case for OmnicastEvent " + warningState.WarningType);
                        return;
                }
            }

            // Compares against the last sent text, so repeated identical reports do not raise
            // events again.
            if (!Equals(warningState.LatestLocalizedMessage, localizedMessage) || !Equals(warningState.LatestLocalizedDetails, localizedDetails))
            {
                warningState.LatestLocalizedMessage = localizedMessage;
                warningState.LatestLocalizedDetails = localizedDetails;
                CameraWarningsForRoleChanged.Raise(this, new CameraWarningsForRoleChangedEventArgs(warningState.WarningType, localizedMessage, localizedDetails, affectedCameras));
            }
        }

        /// <summary>
        /// Last retention settings taken from one agent's event data.
        /// </summary>
        private class AgentConfig
        {
            public int AllowedExcessRetentionHours { get; set; }
            public int HoursBeforeExcessRetentionAreAccepted { get; set; }
        }

        /// <summary>
        /// One agent's report for one camera: its expiry timer and the last reported value.
        /// </summary>
        private class WarningEntry
        {
            public Timer CleanupTimer { get; set; }
            public int LatestValue { get; set; }
        }

        private class SuspiciousRetentionWarningEntry : WarningEntry
        {
            public int daysExceedRetentionBy { get; set; }
        }

        /// <summary>
        /// Grouped state for one event type; the last sent message and details let RefreshWarning
        /// skip unchanged notices.
        /// </summary>
        private class EntityWarningState
        {
            public OmnicastEvent WarningType;
            public Dictionary<Guid, Dictionary<Guid, WarningEntry>> Warnings = new Dictionary<Guid, Dictionary<Guid, WarningEntry>>(FairGuidComparer.Default);
            public string LatestLocalizedMessage;
            public string LatestLocalizedDetails;
        }

        /// <summary>
        /// Timer payload that names the exact camera and agent entry that should expire.
        /// </summary>
        private class ExpirationTimerState
        {
            public Guid CameraId;
            public Guid SourceId;
            public EntityWarningState WarningState;
        }

        #endregion Private methods
    }

    /// <summary>
    /// Carries a list built fresh on each refresh, so later changes to the grouper's maps do not
    /// alter it.
    /// </summary>
    public class CameraWarningsForRoleChangedEventArgs : System.EventArgs
    {
        #region Properties

        public List<Guid> AffectedCameras { get; private set; }

        public OmnicastEvent WarningType { get; private set; }

        public string LocalizedDetails { get; private set; }

        public string LocalizedMessage { get; private set; }

        #endregion Properties

        #region Constructors

        public CameraWarningsForRoleChangedEventArgs(OmnicastEvent warningType, string localizedMessage, string localizedDetails, List<Guid> affectedCameras)
        {
            WarningType = warningType;
            LocalizedMessage = localizedMessage;
            LocalizedDetails = localizedDetails;
            AffectedCameras = affectedCameras;
        }

        #endregion Constructors
    }
}
