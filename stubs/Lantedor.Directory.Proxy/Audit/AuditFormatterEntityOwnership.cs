// Stand-in for the directory client's audit formatters (not available here): records members that joined or left a
// group (an entity and the entities it holds), one record per member with the member's id as the new (joined) or old
// (left) value; the message names the group and the member.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Audit;

namespace Lantedor.Directory.Proxy.Audit
{
    public abstract class AuditFormatterEntityOwnership : AuditFormatter
    {
        public override IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            List<Guid> oldMembers = ((IEnumerable)auditDataStorage.OldValue)?.Cast<Guid>().ToList() ?? new List<Guid>();
            List<Guid> newMembers = ((IEnumerable)auditDataStorage.NewValue)?.Cast<Guid>().ToList() ?? new List<Guid>();
            foreach (Guid member in newMembers.Except(oldMembers))
            {
                yield return new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId, null, member.ToString());
            }
            foreach (Guid member in oldMembers.Except(newMembers))
            {
                yield return new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId, member.ToString(), null);
            }
        }

        public override AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            string member = auditData.NewValue ?? auditData.OldValue;
            Guid memberId;
            return new AuditDataDisplay(auditData.EntityId, auditData.PropertyId)
            {
                Message = GenerateMessage(GetEntityName(auditData.EntityId), Guid.TryParse(member, out memberId) ? GetEntityName(memberId) : member)
            };
        }

        protected abstract string GenerateMessage(string group, string member);
    }
}
