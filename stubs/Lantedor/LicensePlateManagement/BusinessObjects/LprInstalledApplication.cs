// Stand-in for the LPR business objects (not available here): an application installed on an LPR unit.
using Lantedor.LicensePlateManagement.Common.Enumerations;

namespace Lantedor.LicensePlateManagement.BusinessObjects
{
    public class LprInstalledApplication
    {
        public LprInstalledApplication(LprApplicationType type, string version)
        {
            Type = type;
            Version = version;
        }

        public LprApplicationType Type { get; }

        public string Version { get; }
    }
}
