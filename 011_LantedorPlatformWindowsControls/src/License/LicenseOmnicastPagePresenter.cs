/*
 * Builds the camera and archiving license page. The constructor sets a brand icon and a localized
 * name. SetLicenceOptions turns fields of an ITLicenseInfo into LicenseOption rows, and the type
 * of each field picks the AddLicenseInfo overload used. Two rows are conditional, DVR inputs and
 * the Kiwi module. All other rows are always added, and the finished list goes into LicenseList
 * ordered by display name, so the add order here does not set the display order.
 */
using System.Linq;
using System.Reflection;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.License
{
	using Images = Lantedor.Sentinel.Common.Enumerations.Images;

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class LicenseOmnicastPagePresenter : OptionsLicensePagePresenter
	{
		/// <summary>
		/// Icon and Name are dependency properties from LicensePagePresenter, so bindings see these
		/// values as soon as the page is created.
		/// </summary>
		public LicenseOmnicastPagePresenter()
		{
			base.Icon = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Images.BrandImage.BrandImage7);
			base.Name = Lantedor.Sentinel.Resources.TLanguage.GetString(4630);
		}

		/// <summary>
		/// Runs only through ExtractLicenseInfo, after LicenseList has been cleared and only when
		/// licenseInfo is not null.
		/// </summary>
		protected override void SetLicenceOptions(Lantedor.Sentinel.Common.Interfaces.License.ITLicenseInfo licenseInfo)
		{
			// Collected in a separate list so the rows can be sorted before they reach the bound
			// LicenseList.
			LicenseOptionList licenseOptionList = new LicenseOptionList();
			// The LicenseItem passed with each row is the key UpdateLicenseUsage later uses to
			// fetch live usage and maximum from the system configuration. It must match the item
			// the configuration reports, or the row never shows usage.
			licenseOptionList.AddLicenseInfo(LicenseItem.Cameras, Lantedor.Sentinel.Resources.TLanguage.GetString(3280), licenseInfo.iNumOfCameras, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			licenseOptionList.AddLicenseInfo(LicenseItem.PromotionCameras, Lantedor.Sentinel.Resources.TLanguage.GetString(10809), licenseInfo.NumberOfPromotionCameras, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			licenseOptionList.AddLicenseInfo(LicenseItem.CustomCameras, Lantedor.Sentinel.Resources.TLanguage.GetString(10977), licenseInfo.CustomCameras, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			licenseOptionList.AddLicenseInfo(LicenseItem.RestrictedCameraCount, Lantedor.Sentinel.Resources.TLanguage.GetString(13515), licenseInfo.RestrictedCamerasCount, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			licenseOptionList.AddLicenseInfo(LicenseItem.EdgeAnalyticsCameras, Lantedor.Sentinel.Resources.TLanguage.GetString(6796), licenseInfo.EdgeAnalyticsCameras, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage329));
			licenseOptionList.AddLicenseInfo(LicenseItem.PanoramicCameras, Lantedor.Sentinel.Resources.TLanguage.GetString(8662), licenseInfo.PanoramicCameras, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			// DVR inputs are listed only when nonzero. The count rows here that have no such guard
			// still appear at zero, marked unsupported by the count overload of AddLicenseInfo,
			// and so are drawn gray by LicenseOptionsColorConverter unless their usage goes over a
			// limit.
			if (licenseInfo.DVRInputs != 0)
			{
				licenseOptionList.AddLicenseInfo(LicenseItem.DVRInputs, Lantedor.Sentinel.Resources.TLanguage.GetString(9349), licenseInfo.DVRInputs, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			}
			licenseOptionList.AddLicenseInfo(LicenseItem.AuxiliaryArchivers, Lantedor.Sentinel.Resources.TLanguage.GetString(8173), licenseInfo.AuxiliaryArchivers, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage471));
			licenseOptionList.AddLicenseInfo(LicenseItem.CCTVKeyboards, Lantedor.Sentinel.Resources.TLanguage.GetString(9350), licenseInfo.CCTVKeyboards, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage80));
			licenseOptionList.AddLicenseInfo(LicenseItem.FailoverArchivers, Lantedor.Sentinel.Resources.TLanguage.GetString(9347), licenseInfo.FailoverArchivers, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage202));
			// The Kiwi module row appears only when the field is non-empty and not the literal
			// text "{null}". The field's value itself is not shown; the row just reads as granted.
			if (!string.IsNullOrEmpty(licenseInfo.KiwiModule) && licenseInfo.KiwiModule != "{null}")
			{
				// Passing granted: true selects the bool overload, so this row is both granted and
				// supported.
				licenseOptionList.AddLicenseInfo(LicenseItem.KiwiModule, Lantedor.Sentinel.Resources.TLanguage.GetString(13395), granted: true, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage175));
			}
			licenseOptionList.AddLicenseInfo(LicenseItem.CameraAudio, Lantedor.Sentinel.Resources.TLanguage.GetString(3338), licenseInfo.CameraAudio, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage488));
			licenseOptionList.AddLicenseInfo(LicenseItem.ForensicSearch, Lantedor.Sentinel.Resources.TLanguage.GetString(7855), licenseInfo.ForensicSearch, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage422));
			licenseOptionList.AddLicenseInfo(LicenseItem.EdgeRecording, Lantedor.Sentinel.Resources.TLanguage.GetString(8174), licenseInfo.EdgeRecording, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage552));
			licenseOptionList.AddLicenseInfo(LicenseItem.CameraBlocking, Lantedor.Sentinel.Resources.TLanguage.GetString(8683), licenseInfo.CameraBlocking, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage62));
			licenseOptionList.AddLicenseInfo(LicenseItem.HardwareAcceleration, string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(10562)), licenseInfo.HardwareAcceleration, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage285));
			licenseOptionList.AddLicenseInfo(LicenseItem.RtspStreams, Lantedor.Sentinel.Resources.TLanguage.GetString(10617), licenseInfo.RtspStreams, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage51));
			licenseOptionList.AddLicenseInfo(LicenseItem.ArchiverEncryption, Lantedor.Sentinel.Resources.TLanguage.GetString(11913), licenseInfo.ArchiverEncryption, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage281));
			licenseOptionList.AddLicenseInfo(LicenseItem.NumberOfPrivacyProtectionStreams, Lantedor.Sentinel.Resources.TLanguage.GetString(13904), licenseInfo.NumberOfPrivacyProtectionStreams, Lantedor.Sentinel.Resources.ImageProvider.GetImageUriString(Images.SmallImage.SmallImage370));
			// OrderBy uses the default string comparer, which follows the current culture. Adding
			// items one at a time raises one CollectionChanged per row.
			foreach (LicenseOption item in licenseOptionList.OrderBy((LicenseOption i) => i.Name))
			{
				LicenseList.Add(item);
			}
		}
	}
}
