// Stand-in for the directory's map configuration records (the framework assembly is not here): a map server of a map provider.
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapServer
    {
        public Guid UniqueId { get; set; }

        public string Name { get; set; }

        public string ServerUrl { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
