// Stand-in for the directory server's client API (not available here): a Map entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Map : Entity
    {
        internal Map(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
