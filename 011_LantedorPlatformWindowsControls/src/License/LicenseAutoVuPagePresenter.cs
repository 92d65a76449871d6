/*
 * Builds the AutoVu license page by turning fields of an ITLicenseInfo into license option rows.
 * The constructor sets the page's icon and localized title. SetLicenceOptions overrides the
 * OptionsLicensePagePresenter hook: it collects rows in a local LicenseOptionList, then copies
 * them into the inherited LicenseList sorted by name. Mapping and geocoding rows appear only when
 * their field is nonzero, and the expiration-date row only when IsBingUsed is true. The XML import
 * and count rows are always added.
 */
namespace Lantedor.Platform.Windows.Controls.License
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    using System.Linq;
    using System.Reflection;

    using Lantedor.Platform.Interfaces.License;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// LicenseAutoVuPagePresenter class
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseAutoVuPagePresenter : OptionsLicensePagePresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseAutoVuPagePresenter" /> class.
        /// </summary>
        public LicenseAutoVuPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(Images.BrandImage.AutoVu);
            Name = TLanguage.GetString(4631); // AutoVu
        }

        /// <summary>
        /// Sets the licencing options.
        /// </summary>
        /// <param name="licenseInfo">license information.</param>
        protected override void SetLicenceOptions(ITLicenseInfo licenseInfo)
        {
            var options = new LicenseOptionList();

            // A zero field means no row. A nonzero value is cast to MapEngine and shown by its
            // enum name; a value with no defined member prints as its number.
            if (licenseInfo.iAutoVuMapping != 0)
                options.AddLicenseInfo(LicenseItem.AutoVuMapping, TTrademark.GetString(63), ((MapEngine)licenseInfo.iAutoVuMapping).ToString(), ImageProvider.GetImageUriString(Images.SmallImage.Map));

            if (licenseInfo.iAutoVuGeocoding != 0)
                options.AddLicenseInfo(LicenseItem.AutoVuGeocoding, TTrademark.GetString(64), ((MapEngine)licenseInfo.iAutoVuGeocoding).ToString(), ImageProvider.GetImageUriString(Images.SmallImage.Map));

            // This is checked independently of the two rows above, so it shows whenever either
            // field is 1.
            if (IsBingUsed(licenseInfo))
                options.AddLicenseInfo(LicenseItem.AutoVuMSBingExpirationDate, TLanguage.GetString(4606), licenseInfo.bingExpirationDate, ImageProvider.GetImageUriString(Images.SmallImage.Map));

            // This row and the count rows below are added even when the license value is zero or
            // false, so the page always lists them.
            options.AddLicenseInfo(LicenseItem.AutoVuXmlImportModule, TLanguage.GetString(4652), licenseInfo.fXmlImportModule, ImageProvider.GetImageUriString(Images.SmallImage.XmlImport));

            options.AddLicenseInfo(LicenseItem.AutoVuExternalSystemCount, TTrademark.GetString(68), licenseInfo.iNumAutoVuExternalSystem, ImageProvider.GetImageUriString(Images.SmallImage.ExternalSystem));
            options.AddLicenseInfo(LicenseItem.AutoVuFixedSharpCount, TTrademark.GetString(69), licenseInfo.iNumAutoVuFixedSharp, ImageProvider.GetImageUriString(Images.SmallImage.FixedSharp));
            options.AddLicenseInfo(LicenseItem.AutoVuLawEnforcementCount, TTrademark.GetString(70), licenseInfo.iNumAutoVuLawEnforcement, ImageProvider.GetImageUriString(Images.SmallImage.Patroller));
            options.AddLicenseInfo(LicenseItem.AutoVuCityParkingEnforcementCount, TTrademark.GetString(71), licenseInfo.iNumAutoVuCityParkingEnforcement, ImageProvider.GetImageUriString(Images.SmallImage.Patroller));
            options.AddLicenseInfo(LicenseItem.AutoVuUniversityParkingEnforcementCount, TTrademark.GetString(72), licenseInfo.iNumAutoVuUniversityParkingEnforcement, ImageProvider.GetImageUriString(Images.SmallImage.Patroller));
            options.AddLicenseInfo(LicenseItem.AutoVuMlpiPatrollerCount, TTrademark.GetString(82), licenseInfo.iNumAutoVuMlpiPatrollers, ImageProvider.GetImageUriString(Images.SmallImage.Patroller));
            options.AddLicenseInfo(LicenseItem.AutoVuPatrollersWithMapInfoCount, TTrademark.GetString(73), licenseInfo.iNumAutoVuPatrollersWithMapInfo, ImageProvider.GetImageUriString(Images.SmallImage.Patroller));
            options.AddLicenseInfo(LicenseItem.AutovuParkingZoneCount, TTrademark.GetString(119), licenseInfo.iNumAutoVuParkingZones, ImageProvider.GetImageUriString(Images.SmallImage.ParkingZone));

            // Rows are appended in alphabetical order of their display name, not in the order
            // built above. OrderBy is stable, so equal names keep build order.
            foreach (LicenseOption option in options.OrderBy(i => i.Name))
            {
                LicenseList.Add(option);
            }
        }

        /// <summary>
        /// True when either the mapping or the geocoding field equals exactly 1. Other nonzero
        /// values still add those rows but no expiration-date row.
        /// </summary>
        private bool IsBingUsed(ITLicenseInfo licenseInfo)
        {
            return licenseInfo.iAutoVuMapping == 1 || licenseInfo.iAutoVuGeocoding == 1;
        }
    }
}
