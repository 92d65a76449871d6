// Stand-in for the alarm monitoring of the client shell (the host framework is not here): alarms whose state changed (acknowledged, under investigation, ...).
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public class AlarmStateChangedEventArgs : EventArgs
    {
        public AlarmStateChangedEventArgs(IEnumerable<AlarmItem> alarms)
        {
            Alarms = alarms;
        }

        public IEnumerable<AlarmItem> Alarms { get; }
    }
}
