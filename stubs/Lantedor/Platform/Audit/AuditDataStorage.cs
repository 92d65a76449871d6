// Stand-in for the audit trail framework (not available here): a change of an entity's property as the audited code saw it, before formatting.
using System;

namespace Lantedor.Platform.Audit
{
    public class AuditDataStorage
    {
        public Guid EntityId { get; set; }

        public Guid PropertyId { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }
}
