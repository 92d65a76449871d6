// Stand-in for the directory server's client API (not available here): a Door entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Door : Entity
    {
        internal Door(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
