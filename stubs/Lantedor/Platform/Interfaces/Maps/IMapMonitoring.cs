// Stand-in for the map platform's contract (not available here): the live monitoring of a map: the alarms shown on its
// items and the entities whose events it listens to.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapMonitoring : IDisposable
    {
        void UpdateAlarmsNotifications();

        void UpdateEntityMonitorFilter();

        /// <summary>
        /// The map whose items show the alarms and events; null stops the monitoring.
        /// </summary>
        IMapHost Host { get; set; }

        /// <summary>
        /// True while the monitoring shows alarms and events on a map.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Whether the events of the entities inside clusters are listened to.
        /// </summary>
        bool MonitorClusteredEntities { get; set; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        void ClearEntityMonitorFilter();

        /// <summary>
        /// The alarms active now.
        /// </summary>
        System.Collections.Generic.List<Lantedor.Epsilon.Common.Interfaces.Alarms.AlarmItem> ActiveAlarms { get; }
    }
}
