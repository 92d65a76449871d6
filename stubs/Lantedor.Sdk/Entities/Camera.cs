// Stand-in for the directory server's client API (not available here): a camera of the in-process directory; it is online while its state is "Running".
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Camera : Entity
    {
        internal Camera(DirectoryEntity entity)
            : base(entity)
        {
        }

        public bool IsOnline => DirectoryEntity.State == "Running";
    }
}
