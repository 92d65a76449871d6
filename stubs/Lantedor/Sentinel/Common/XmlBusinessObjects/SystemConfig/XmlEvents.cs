// Stand-in for the system configuration's event-types element (the framework assembly is not here): the metadata of
// each event type, kept in the system configuration as XML:
//   <Events><Event Type="12" SubType="0" Color="#800088FF"/></Events>   (a type by its number, or by its EventType name)
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.SystemConfig
{
    public class XmlEvents
    {
        public XmlEvents()
        {
            Metadata = new Dictionary<EventTypeData, EventMetadata>();
        }

        /// <summary>
        /// A copy of <paramref name="source"/> whose metadata can be changed without changing the source's.
        /// </summary>
        public XmlEvents(XmlEvents source)
            : this()
        {
            foreach (KeyValuePair<EventTypeData, EventMetadata> item in source.Metadata)
            {
                Metadata[item.Key] = new EventMetadata(item.Value.Type, item.Value.SubType) { Color = item.Value.Color };
            }
        }

        public Dictionary<EventTypeData, EventMetadata> Metadata { get; }

        public bool Contains(EventTypeData eventTypeData)
        {
            return Metadata.ContainsKey(eventTypeData);
        }

        public void AddEventMetadata(EventTypeData eventTypeData, EventMetadata metadata)
        {
            Metadata[eventTypeData] = metadata;
        }

        /// <summary>
        /// Adds the metadata of an event type (a custom event's id); an existing entry is replaced only when
        /// <paramref name="overwrite"/> is set.
        /// </summary>
        public void AddEventMetadata(int eventType, EventMetadata metadata, bool overwrite)
        {
            var key = new EventTypeData(eventType);
            if (overwrite || !Metadata.ContainsKey(key))
            {
                Metadata[key] = metadata;
            }
        }

        public bool DeleteEventMetadata(EventTypeData eventTypeData)
        {
            return Metadata.Remove(eventTypeData);
        }

        public string Serialize()
        {
            var root = new XElement("Events",
                Metadata.Select(item => new XElement("Event",
                    new XAttribute("Type", item.Key.Type),
                    new XAttribute("SubType", item.Key.SubType),
                    new XAttribute("Color", item.Value.Color ?? string.Empty))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads the XML form; null when the text is empty.
        /// </summary>
        public static XmlEvents Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            var result = new XmlEvents();
            foreach (XElement element in XElement.Parse(xml).Elements("Event"))
            {
                string typeText = (string)element.Attribute("Type");
                int type = int.TryParse(typeText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number)
                    ? number
                    : (int)(Lantedor.Synergis.Common.Enumerations.EventType)System.Enum.Parse(typeof(Lantedor.Synergis.Common.Enumerations.EventType), typeText, true);
                int subType = (int?)element.Attribute("SubType") ?? 0;
                result.Metadata[new EventTypeData(type, subType)] = new EventMetadata(type, subType) { Color = (string)element.Attribute("Color") };
            }
            return result;
        }
    }
}
