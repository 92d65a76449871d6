// Stand-in for the event monitoring of the client shell (the host framework is not here): an incoming event, kept when a listener asks for it.
using System;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    public class EventMonitoredEventArgs : EventArgs
    {
        public EventMonitoredEventArgs(Event @event)
        {
            Event = @event;
        }

        public Event Event { get; }

        /// <summary>
        /// True once a listener asked for the event.
        /// </summary>
        public bool IsMonitored { get; private set; }

        public void MonitorEvent()
        {
            IsMonitored = true;
        }
    }
}
