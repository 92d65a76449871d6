// Stand-in for the SDK's incident contract (the framework assembly is not here): a piece of data attached to an incident.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public class IncidentDataEntry
    {
        public Guid Id { get; set; }

        public string Data { get; set; }
    }
}
