/*
 * Fills the mobile license page. The constructor sets the page name from a localized string. The
 * SetLicenceOptions override, which the base class calls after clearing LicenseList, builds three
 * count rows for mobile servers, mobiles and web clients and adds them ordered by their localized
 * names.
 */
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using System.Linq;
using System.Reflection;

namespace Lantedor.Platform.Windows.Controls.License
{
	using Images = Lantedor.Sentinel.Common.Enumerations.Images;

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class LicenseMobilePresenter : OptionsLicensePagePresenter
	{
		public LicenseMobilePresenter()
		{
			base.Name = Lantedor.Sentinel.Resources.TLanguage.GetString(9055);
		}

		protected override void SetLicenceOptions(Lantedor.Sentinel.Common.Interfaces.License.ITLicenseInfo licenseInfo)
		{
			// Rows go into a separate list first so they can be sorted before being added. Each
			// Add to LicenseList raises CollectionChanged, and that recomputes
			// IsContainingSupportedLicenses.
			LicenseOptionList licenseOptionList = new LicenseOptionList();
			licenseOptionList.AddLicenseInfo(LicenseItem.MobileServers, Lantedor.Sentinel.Resources.TLanguage.GetString(7341), licenseInfo.NumberOfMobileServers, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage311));
			licenseOptionList.AddLicenseInfo(LicenseItem.Mobiles, Lantedor.Sentinel.Resources.TLanguage.GetString(7342), licenseInfo.NumberOfMobiles, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage310));
			licenseOptionList.AddLicenseInfo(LicenseItem.WebClientCount, Lantedor.Sentinel.Resources.TLanguage.GetString(2672), licenseInfo.iNumOfWebClients, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage589));
			foreach (LicenseOption item in licenseOptionList.OrderBy((LicenseOption i) => i.Name))
			{
				// Rows built here start with no usage shown; UpdateLicenseUsage must run
				// afterwards to fill in current counts.
				LicenseList.Add(item);
			}
		}
	}
}
