// Stand-in for the directory client (the directory server is not rebuilt here): answers a monitor entity; the
// application it belongs to is its element's masterApplication attribute.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.DirectoryServer
{
    public sealed class MonitorTarget : DirectoryEntityTarget
    {
        public MonitorTarget(DirectoryClient client, DirectoryEntity entity)
            : base(client, entity)
        {
        }

        public MonitorOwners Owners => new MonitorOwners(Guid.TryParse(Entity["masterApplication"], out Guid application) ? application : Guid.Empty);
    }
}
