using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of an access point group (a door, an elevator), for the record that
    /// names it in its AccessPointGroupGuid field.
    /// </summary>
    public sealed class AccessPointGroupContent : EntityContentGroup
    {
        private AccessPointGroupContent(Guid accessPointGroupGuid, FieldsCollection fields)
            : base(accessPointGroupGuid, fields)
        {
        }

        /// <summary>
        /// Creates the content of the access point group of a record, or null if the directory does
        /// not know the group.
        /// </summary>
        public static ITileContentGroup Build(IWorkspace workspace, FieldsCollection fields)
        {
            Guid accessPointGroupGuid = fields.GetValueOrDefault<Guid>("AccessPointGroupGuid");
            if (workspace.Proxy.EntityManager.GetEntity<IBOEntity>(accessPointGroupGuid) == null)
            {
                return null;
            }

            var content = new AccessPointGroupContent(accessPointGroupGuid, fields);
            content.Initialize(workspace);
            return content;
        }
    }
}
