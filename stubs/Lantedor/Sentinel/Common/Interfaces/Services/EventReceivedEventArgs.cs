// Stand-in for the event monitoring of the client shell (the host framework is not here): a batch of received events.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    public class EventReceivedEventArgs : EventArgs
    {
        public EventReceivedEventArgs(IList<EventBox> events)
        {
            Events = events;
        }

        public IList<EventBox> Events { get; }
    }
}
