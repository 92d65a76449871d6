// Stand-in for the licence library (not available here; its keys are the maker's): a licence as the library opens it.
using Lantedor.Sentinel.Common.Interfaces.License;

namespace Lantedor.Sentinel.Common.License
{
    public sealed class TLicense
    {
        private readonly ITLicenseInfo m_info;

        internal TLicense(ITLicenseInfo info)
        {
            m_info = info;
        }

        /// <summary>
        /// The licence as the older licence record.
        /// </summary>
        public ITLicenseInfo AsLegacyLicense()
        {
            return m_info;
        }
    }
}
