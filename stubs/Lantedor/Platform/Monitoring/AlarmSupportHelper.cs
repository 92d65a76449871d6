// Stand-in for the alarm monitoring of the client shell (the host framework is not here): the alarm task that the
// map's alarm items hand their alarm to. The shell would open its alarm list on the alarm; here the alarm to show is
// kept as the last one asked for.
using System;
using Lantedor.Synergis.Common.Enumerations;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Monitoring
{
    public static class AlarmSupportHelper
    {
        /// <summary>
        /// The last active alarm a map item asked to show.
        /// </summary>
        public static Guid LastDisplayedAlarm { get; private set; }

        public static event EventHandler<Guid> ActiveAlarmDisplayed;

        public static void DisplayActiveAlarm(IWorkspace workspace, Guid alarmId)
        {
            if (workspace == null || alarmId == Guid.Empty)
            {
                return;
            }
            LastDisplayedAlarm = alarmId;
            ActiveAlarmDisplayed?.Invoke(workspace, alarmId);
        }

        /// <summary>
        /// The tile content of an alarm (of one of its instances, -1 for the current one), built by the workspace's
        /// tile content builder service (found by its contract's name: the contract lives in an assembly above this
        /// one); null when the workspace has none.
        /// </summary>
        public static Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup GetTileAlarmContent(IWorkspace workspace, Guid alarmId, int instanceId)
        {
            if (workspace == null || alarmId == Guid.Empty)
            {
                return null;
            }
            foreach (object service in workspace.Services.GetAll<object>())
            {
                Type contract = service.GetType().GetInterface("Lantedor.Synergis.Common.Interfaces.Services.ITileContentBuilderService");
                System.Reflection.MethodInfo build = contract?.GetMethod("Build", new[] { typeof(Guid) });
                if (build != null)
                {
                    return (Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup)build.Invoke(service, new object[] { alarmId });
                }
            }
            return null;
        }

        /// <summary>
        /// A click on an active alarm shows it; true when the click was handled.
        /// </summary>
        public static bool HandleAlarmSingleClick(object view, IWorkspace workspace, Guid alarmId, AlarmState state)
        {
            if (state != AlarmState.Active && state != AlarmState.Triggered)
            {
                return false;
            }
            DisplayActiveAlarm(workspace, alarmId);
            return workspace != null && alarmId != Guid.Empty;
        }
    }
}
