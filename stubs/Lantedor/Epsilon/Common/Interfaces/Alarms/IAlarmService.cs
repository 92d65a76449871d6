// Stand-in for the alarm monitoring of the client shell (the host framework is not here): the workspace service that
// knows the active alarms and tells when alarms are received, snoozed or change state. The shell's alarm task hands it
// to the workspace.
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public interface IAlarmService
    {
        IList<AlarmItem> ActiveAlarms { get; }

        event EventHandler<AlarmReceivedEventArgs> AlarmReceived;

        event EventHandler<AlarmSnoozedEventArgs> AlarmSnoozed;

        event EventHandler<AlarmStateChangedEventArgs> AlarmStateChanged;
    }
}
