// Stand-in for the audit trail framework (not available here): turns property changes into audit records and records into messages.
using System.Collections.Generic;
using Lantedor.Platform.Audit;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows
{
    public interface IAuditFormatter
    {
        IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute);

        AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute);
    }
}
