using System.Collections.ObjectModel;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An event type as the event browser lists it: its name, its icon, and the sub-types grouped under it.
    /// </summary>
    public class EventTypeItem
    {
        public EventTypeItem(EventTypeData eventTypeData)
            : this(eventTypeData, TLanguage.GetString(EventBuilder.GetName(eventTypeData)), EventBuilder.GetIcon(eventTypeData.EventType))
        {
        }

        /// <summary>
        /// An item for a custom event of the system.
        /// </summary>
        public EventTypeItem(ICustomEvent customEvent)
            : this(new EventTypeData(customEvent.EventID), customEvent.EventName, SmallImage.CustomEvent)
        {
        }

        public EventTypeItem(EventTypeData eventTypeData, string name, SmallImage image)
        {
            EventTypeData = eventTypeData;
            Name = name;
            Image = image;
            Childrens = new ObservableCollection<EventTypeItem>();
        }

        /// <summary>
        /// The items of the sub-types of this event type.
        /// </summary>
        public ObservableCollection<EventTypeItem> Childrens { get; }

        /// <summary>
        /// The event type's number, which the items of its sub-types share.
        /// </summary>
        public int EventId => EventTypeData.Type;

        public EventTypeData EventTypeData { get; }

        public SmallImage Image { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
