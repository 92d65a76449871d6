// Stand-in for the alarm monitoring of the client shell (the host framework is not here): the instance numbers of the alarms the user snoozed.
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public class AlarmSnoozedEventArgs : EventArgs
    {
        public AlarmSnoozedEventArgs(List<int> alarms)
        {
            Alarms = alarms;
        }

        public List<int> Alarms { get; }
    }
}
