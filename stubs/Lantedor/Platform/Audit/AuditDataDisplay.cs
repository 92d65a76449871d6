// Stand-in for the audit trail framework (not available here): an audit record as shown to the user.
using System;

namespace Lantedor.Platform.Audit
{
    public class AuditDataDisplay
    {
        public AuditDataDisplay(Guid entityId, Guid propertyId)
        {
            EntityId = entityId;
            PropertyId = propertyId;
        }

        public Guid EntityId { get; }

        public Guid PropertyId { get; }

        public string Message { get; set; }
    }
}
