// Stand-in for the audit trail framework (not available here): marks an audited property with the id its records carry.
using System;

namespace Lantedor.Platform.Audit
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class AuditAttribute : Attribute
    {
        public AuditAttribute(string propertyId)
        {
            PropertyId = new Guid(propertyId);
        }

        public Guid PropertyId { get; }
    }
}
