// Stand-in for the directory client (the directory server is not rebuilt here): the incident manager. A saved incident
// is an element of the in-process directory's data, which may also hold incidents from the start:
//   <incident guid="..." title="..." category="..." timestamp="(UTC)" source="guid" event="NotSpecified"
//             alarmInstance="0" latitude="45.5" longitude="-73.6">
//     <notes>text</notes> <formattedText>flow document XAML</formattedText>
//     <reference guid="..."/> <eventEntity guid="..."/> <data type="..." id="guid">text</data>
//   </incident>
// Saving needs a logged-on user.
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Incident;

namespace Lantedor.DirectoryServer
{
    public sealed class IncidentManagerTarget
    {
        readonly DirectoryClient m_client;

        public IncidentManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public IIncident CreateNewIncident(out SystemError error)
        {
            error = null;
            return new Incident(Guid.NewGuid()) { Timestamp = DateTime.UtcNow };
        }

        public void SaveIncident(IIncident incident, out SystemError error)
        {
            error = null;
            if (!m_client.IsLoggedOn)
            {
                error = new SystemError(ErrorType.SecurityChecks, incident.Guid, "Not logged on to the directory.");
                return;
            }
            XElement root = m_client.Directory.Document.Root;
            lock (root)
            {
                Find(incident.Guid)?.Remove();
                root.Add(ToElement(incident));
            }
        }

        public IIncident GetIncident(Guid incident)
        {
            XElement element = Find(incident);
            return element == null ? null : FromElement(element);
        }

        XElement Find(Guid incident)
        {
            return m_client.Directory.Document.Root.Elements("incident").FirstOrDefault(e => (Guid?)e.Attribute("guid") == incident);
        }

        static XElement ToElement(IIncident incident)
        {
            var element = new XElement("incident",
                new XAttribute("guid", incident.Guid),
                new XAttribute("title", incident.Title ?? string.Empty),
                new XAttribute("category", incident.Category ?? string.Empty),
                new XAttribute("timestamp", incident.Timestamp.ToUniversalTime()),
                new XAttribute("source", incident.Source),
                new XAttribute("event", incident.Event),
                new XAttribute("alarmInstance", incident.AlarmInstance),
                new XElement("notes", incident.Notes ?? string.Empty),
                new XElement("formattedText", incident.FormattedText ?? string.Empty));
            if (incident.Latitude.HasValue && incident.Longitude.HasValue)
            {
                element.Add(new XAttribute("latitude", incident.Latitude.Value), new XAttribute("longitude", incident.Longitude.Value));
            }
            element.Add(incident.References.Select(r => new XElement("reference", new XAttribute("guid", r))));
            if (incident.EventEntities != null)
            {
                element.Add(incident.EventEntities.Select(e => new XElement("eventEntity", new XAttribute("guid", e))));
            }
            var known = incident as Incident;
            if (known != null)
            {
                foreach (string dataType in known.AttachedDataTypes)
                {
                    element.Add(known.GetAttachedData(dataType).Select(d => new XElement("data", new XAttribute("type", dataType), new XAttribute("id", d.Id), d.Data ?? string.Empty)));
                }
            }
            return element;
        }

        static Incident FromElement(XElement element)
        {
            var incident = new Incident((Guid)element.Attribute("guid"))
            {
                Title = (string)element.Attribute("title"),
                Category = (string)element.Attribute("category"),
                Notes = (string)element.Element("notes") ?? string.Empty,
                FormattedText = (string)element.Element("formattedText"),
                Timestamp = element.Attribute("timestamp") == null ? DateTime.MinValue : DateTime.SpecifyKind((DateTime)element.Attribute("timestamp"), DateTimeKind.Utc),
                Source = (Guid?)element.Attribute("source") ?? Guid.Empty,
                Event = Enum.TryParse((string)element.Attribute("event"), true, out EventType eventType) ? eventType : EventType.NotSpecified,
                AlarmInstance = (int?)element.Attribute("alarmInstance") ?? 0,
                Latitude = (double?)element.Attribute("latitude"),
                Longitude = (double?)element.Attribute("longitude")
            };
            foreach (XElement reference in element.Elements("reference"))
            {
                incident.References.Add((Guid)reference.Attribute("guid"));
            }
            foreach (XElement eventEntity in element.Elements("eventEntity"))
            {
                incident.EventEntities.Add((Guid)eventEntity.Attribute("guid"));
            }
            foreach (IGrouping<string, XElement> data in element.Elements("data").GroupBy(d => (string)d.Attribute("type")))
            {
                incident.SetAttachedData(data.Key, data.Select(d => new IncidentDataEntry { Id = (Guid?)d.Attribute("id") ?? Guid.Empty, Data = d.Value }).ToList());
            }
            return incident;
        }
    }
}
