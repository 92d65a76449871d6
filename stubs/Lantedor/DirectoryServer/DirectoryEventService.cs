// Stand-in for the client shell's event monitoring (the host program is not here; the directory server is not
// rebuilt): the workspace's event service over the in-process directory. Each event the directory raises whose name is
// one of the system's event types is offered to the listeners (EventMonitored); when one of them asks for it, it is
// handed on with its fields (EventReceived). Other event names are not event types of the system and are not offered.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryEventService : IEventService
    {
        public DirectoryEventService(InProcessDirectory directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }
            directory.EventRaised += OnDirectoryEventRaised;
        }

        public event EventHandler<EventMonitoredEventArgs> EventMonitored;

        public event EventHandler<EventReceivedEventArgs> EventReceived;

        /// <summary>
        /// The event types shown to users show a content in a tile.
        /// </summary>
        public bool CanBeDisplayedInTile(EventTypeData eventType)
        {
            return eventType != null && EventBuilder.IsVisible(eventType);
        }

        void OnDirectoryEventRaised(DirectoryEntity entity, string eventType)
        {
            if (!Enum.TryParse(eventType, out EventType type))
            {
                return;
            }
            var @event = new Event(type) { Id = Guid.NewGuid(), SourceEntity = entity.Guid, Timestamp = DateTime.UtcNow };
            var monitored = new EventMonitoredEventArgs(@event);
            EventMonitored?.Invoke(this, monitored);
            if (monitored.IsMonitored)
            {
                EventReceived?.Invoke(this, new EventReceivedEventArgs(new List<EventBox> { new EventBox(@event.GetFields()) }));
            }
        }
    }
}
