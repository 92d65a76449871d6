// Stand-in for the directory server's client API (not available here): a zone of the in-process directory; its devices are its members.
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Zone : Entity
    {
        internal Zone(DirectoryEntity entity)
            : base(entity)
        {
        }

        public List<Guid> Devices => new List<Guid>(DirectoryEntity.Members);
    }
}
