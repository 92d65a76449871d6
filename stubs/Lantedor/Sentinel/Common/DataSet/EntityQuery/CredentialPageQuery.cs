// Stand-in for the SDK's entity queries (the framework assembly is not here): the credentials, assigned to a cardholder or
// not, found and paged like an EntityPageQuery. A credential is assigned when a cardholder holds it as a member.
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class CredentialPageQuery : EntityPageQuery
    {
        public CredentialPageQuery()
        {
            EntityTypes.Add(EntityType.Credential);
        }

        /// <summary>
        /// Only assigned (true) or unassigned (false) credentials; null for both.
        /// </summary>
        public bool? Assigned { get; set; }

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (Assigned.HasValue && GetEntityType(entity) == EntityType.Credential)
            {
                bool assigned = directory.OfType(EntityType.Cardholder.ToString()).Any(cardholder => cardholder.Members.Contains(entity.Guid));
                if (assigned != Assigned.Value)
                {
                    return false;
                }
            }
            return base.IsInScope(directory, entity);
        }
    }
}
