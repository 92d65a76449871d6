// Stand-in for the directory server's client API (not available here): a camera sequence of the in-process directory; its cameras are its members, in order.
using System.Collections.Generic;
using System.Linq;
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class CameraSequence : Entity
    {
        internal CameraSequence(DirectoryEntity entity)
            : base(entity)
        {
        }

        public List<CameraSequenceItem> Cameras => DirectoryEntity.Members.Select(m => new CameraSequenceItem(m)).ToList();
    }
}
