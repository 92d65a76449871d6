// Stand-in for the audit trail framework (not available here): the payload of a record about items of a list: the items' text and the change.
using System;

namespace Lantedor.Platform.Audit
{
    public class AuditDataListItemAddition
    {
        public AuditDataListItemAddition()
        {
        }

        public AuditDataListItemAddition(Guid entityId, string itemName, ListItemAdditionType changeType)
        {
            EntityId = entityId;
            ItemName = itemName;
            ChangeType = changeType;
        }

        public Guid EntityId { get; set; }

        public string ItemName { get; set; }

        public ListItemAdditionType ChangeType { get; set; }
    }
}
