// Stand-in for the directory server's client API (not available here): a Macro entity of the in-process directory.
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Macro : Entity
    {
        internal Macro(DirectoryEntity entity)
            : base(entity)
        {
        }
    }
}
