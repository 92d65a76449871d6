// Stand-in for the SDK's incident contract (the framework assembly is not here): an incident that a user reports, with
// its text, its time and place, the entities it refers to and the data that the incident plug-ins attach to it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public interface IIncident
    {
        Guid Guid { get; }

        string Title { get; set; }

        string Category { get; set; }

        /// <summary>
        /// The description as plain text.
        /// </summary>
        string Notes { get; set; }

        /// <summary>
        /// The description as a flow document in XAML.
        /// </summary>
        string FormattedText { get; set; }

        DateTime Timestamp { get; set; }

        double? Latitude { get; set; }

        double? Longitude { get; set; }

        /// <summary>
        /// The entity the incident happened on.
        /// </summary>
        Guid Source { get; set; }

        /// <summary>
        /// The entities the incident refers to.
        /// </summary>
        Collection<Guid> References { get; }

        /// <summary>
        /// The entities of the event that the incident reports (its user first).
        /// </summary>
        Collection<Guid> EventEntities { get; set; }

        /// <summary>
        /// The event the incident reports, EventType.NotSpecified when none.
        /// </summary>
        EventType Event { get; set; }

        /// <summary>
        /// The instance of the alarm the incident reports, 0 when none.
        /// </summary>
        int AlarmInstance { get; set; }

        /// <summary>
        /// The data that a plug-in of the given data type attached, or null.
        /// </summary>
        List<IncidentDataEntry> GetAttachedData(string dataType);

        void SetAttachedData(string dataType, List<IncidentDataEntry> data);
    }
}
