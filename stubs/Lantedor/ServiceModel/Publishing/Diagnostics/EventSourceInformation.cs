// Stand-in for the service model's diagnostics (the service domains are not here): where a health event comes from.
using System;

namespace Lantedor.ServiceModel.Publishing.Diagnostics
{
    public class EventSourceInformation
    {
        public Guid SourceId { get; set; }

        public string MachineName { get; set; }
    }
}
