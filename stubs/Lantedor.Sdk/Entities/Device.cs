// Stand-in for the directory server's client API (not available here): a Device entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Device : Entity
    {
        internal Device(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
