// Stand-in for the directory server's client API (not available here): a Alarm entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Alarm : Entity
    {
        internal Alarm(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
