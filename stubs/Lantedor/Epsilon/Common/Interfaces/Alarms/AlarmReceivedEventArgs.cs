// Stand-in for the alarm monitoring of the client shell (the host framework is not here): alarms that were just triggered.
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public class AlarmReceivedEventArgs : EventArgs
    {
        public AlarmReceivedEventArgs(List<AlarmItem> alarms)
        {
            Alarms = alarms;
        }

        public List<AlarmItem> Alarms { get; }
    }
}
