// Stand-in for the directory client's incident object (the directory server is not rebuilt here): an incident as the
// incident manager makes it and reads it back from the in-process directory (see IncidentManagerTarget).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Incident;

namespace Lantedor.DirectoryServer
{
    public sealed class Incident : IIncident
    {
        readonly Dictionary<string, List<IncidentDataEntry>> m_attachedData = new Dictionary<string, List<IncidentDataEntry>>();

        public Incident(Guid guid)
        {
            Guid = guid;
            References = new Collection<Guid>();
            EventEntities = new Collection<Guid>();
            Event = EventType.NotSpecified;
        }

        public Guid Guid { get; }

        public string Title { get; set; }

        public string Category { get; set; }

        public string Notes { get; set; }

        public string FormattedText { get; set; }

        public DateTime Timestamp { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public Guid Source { get; set; }

        public Collection<Guid> References { get; }

        public Collection<Guid> EventEntities { get; set; }

        public EventType Event { get; set; }

        public int AlarmInstance { get; set; }

        /// <summary>
        /// The types of the data attached to the incident.
        /// </summary>
        public IEnumerable<string> AttachedDataTypes => m_attachedData.Keys;

        public List<IncidentDataEntry> GetAttachedData(string dataType)
        {
            return dataType != null && m_attachedData.TryGetValue(dataType, out List<IncidentDataEntry> data) ? data : null;
        }

        public void SetAttachedData(string dataType, List<IncidentDataEntry> data)
        {
            if (data == null)
            {
                m_attachedData.Remove(dataType);
            }
            else
            {
                m_attachedData[dataType] = data;
            }
        }
    }
}
