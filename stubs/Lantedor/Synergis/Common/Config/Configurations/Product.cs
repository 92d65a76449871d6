// Stand-in for the framework's installed-product record (the framework assembly is not here): an installed product as
// Define.Product reads it.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Config.Configurations
{
    public class Product
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string InstallLocation { get; set; }

        public int StreamingVersion { get; set; }

        public List<InstalledUpdate> InstalledUpdates { get; } = new List<InstalledUpdate>();
    }
}
