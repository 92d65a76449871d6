// Stand-in for the directory server's client API (not available here): a Area entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Area : Entity
    {
        internal Area(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
