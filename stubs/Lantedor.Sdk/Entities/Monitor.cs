// Stand-in for the directory server's client API (not available here): a Monitor entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Monitor : Entity
    {
        internal Monitor(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
