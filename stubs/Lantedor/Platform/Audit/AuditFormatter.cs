// Stand-in for the audit trail framework (not available here): the base of the formatters, with the entity look-ups they share through the proxy
// that the audit trails manager gives them. An entity that cannot be found is named by text 570.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;

namespace Lantedor.Platform.Audit
{
    public abstract class AuditFormatter : IAuditFormatter
    {
        public IDatastoreProxy Proxy { get; set; }

        public abstract IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute);

        public abstract AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute);

        protected IBOEntity GetEntity(Guid entityId)
        {
            return Proxy?.EntityManager.GetEntity<IBOEntity>(entityId);
        }

        protected string GetEntityName(Guid entityId)
        {
            return GetEntity(entityId)?.Name ?? TLanguage.GetString(570);
        }
    }
}
