// Stand-in for the framework's installed-product record (the framework assembly is not here): an update installed on a product.
using System;

namespace Lantedor.Synergis.Common.Config.Configurations
{
    public class InstalledUpdate
    {
        public InstalledUpdate(string displayedName, DateTime installDate)
        {
            DisplayedName = displayedName;
            InstallDate = installDate;
        }

        public string DisplayedName { get; }

        public DateTime InstallDate { get; }
    }
}
