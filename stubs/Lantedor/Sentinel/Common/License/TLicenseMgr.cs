// Stand-in for the licence library (not available here; its keys are the maker's): opens and checks licences.
// Without the maker's key no licence can be opened or checked, so every licence is refused.
using System.Security;
using Lantedor.Synergis.Common.Interfaces.License;

namespace Lantedor.Sentinel.Common.License
{
    public static class TLicenseMgr
    {
        /// <summary>
        /// Opens a licence file's text; always fails here.
        /// </summary>
        public static TLicense DecryptLicense(string license)
        {
            throw new SecurityException("The licence cannot be opened: the licence library is not available.");
        }

        /// <summary>
        /// Checks an opened licence against this machine; always refuses here.
        /// </summary>
        public static LicenseValidationEnum IsValid(object licenseObject)
        {
            return LicenseValidationEnum.NotValid;
        }
    }
}
