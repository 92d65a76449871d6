// Stand-in for the event monitoring of the client shell (the host framework is not here): the workspace service that
// receives the live events. Before an event is kept, listeners may ask for it to be monitored; the events kept are then
// handed on in batches. The shell's monitoring task hands it to the workspace.
using System;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    public interface IEventService
    {
        /// <summary>
        /// True when events of this type show a content in a tile.
        /// </summary>
        bool CanBeDisplayedInTile(EventTypeData eventType);

        event EventHandler<EventMonitoredEventArgs> EventMonitored;

        event EventHandler<EventReceivedEventArgs> EventReceived;
    }
}
