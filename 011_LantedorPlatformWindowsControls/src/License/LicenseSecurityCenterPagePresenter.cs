/*
 * Builds the Security Center page of the license view. The constructor sets the page's icon and
 * localized name, and the SetLicenceOptions override turns an ITLicenseInfo into localized
 * entries, each tagged with an icon. These entries mix on/off features with counted limits. They
 * are gathered in a local LicenseOptionList and only then appended to the inherited LicenseList
 * sorted by name, so the order of the AddLicenseInfo calls does not decide the display order.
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
    /// Presenter for the license security center page.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseSecurityCenterPagePresenter : OptionsLicensePagePresenter
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseSecurityCenterPagePresenter" /> class.
        /// </summary>
        public LicenseSecurityCenterPagePresenter()
        {
            // Icon and Name describe the page itself and are set once at construction, before any
            // license entries exist.
            Icon = ImageProvider.GetImageSource(Images.BrandImage.BrandImage8);
            Name = TLanguage.GetString(4634);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Fills the list with security center options.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        protected override void SetLicenceOptions(ITLicenseInfo licenseInfo)
        {
            // Entries are collected here rather than directly in LicenseList so the whole set can
            // be sorted before it is shown.
            LicenseOptionList securityCenterLicenseItems = new LicenseOptionList();

            // Each call passes the item key, a localized label, the value taken from licenseInfo
            // and an icon URI; the same AddLicenseInfo name takes both these feature values and
            // the counts further down.
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.Macro, TLanguage.GetString(2036), licenseInfo.fMacro, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage287));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.ThreatLevel, TLanguage.GetString(8968), licenseInfo.ThreatLevel, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage519));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.RemoteSecurityDesk, TLanguage.GetString(9027), licenseInfo.RemoteSecurityDesk, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage393));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.SecurityCenterCompact, TLanguage.GetString(12487), licenseInfo.SecurityCenterCompact, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage122));
            // This extra intrusion-unit entry, with the value true, is added only when at least
            // one unit is licensed; with a count of 0 the key appears once, through the count
            // entry further down.
            if (licenseInfo.iNumOfIntrusionUnits > 0)
            {
                securityCenterLicenseItems.AddLicenseInfo(LicenseItem.IntrusionUnits, TLanguage.GetString(5028), true, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage261));
            }
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.Email, TLanguage.GetString(1364), licenseInfo.fEmail, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage142));
            // The three SDK entries share one icon and differ only in key, label and value.
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.WebSdk, TLanguage.GetString(7592), licenseInfo.WebSDK, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage590));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.MediaSdk, TLanguage.GetString(12594), licenseInfo.MediaSdk, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage590));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.PluginSdk, TLanguage.GetString(12595), licenseInfo.PluginSdk, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage590));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.AssetManagement, TLanguage.GetString(8122), licenseInfo.AssetManagement, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage34));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.Charts, TLanguage.GetString(13882), licenseInfo.Charts, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage494));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.CustomField, TLanguage.GetString(3746), licenseInfo.iCustomField, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage101));
            // The federation, client, directory, intrusion-unit, input, output and cash-register
            // entries from here on take the iNumOf counts from licenseInfo rather than on/off
            // flags.
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.Federation, TLanguage.GetString(4727), licenseInfo.iNumOfFederation, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage474));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.ClientCount, TLanguage.GetString(492), licenseInfo.iNumOfClient, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage20));
            // ADFS roles reuse the client-count icon.
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.NumberOfAdfsRoles, TLanguage.GetString(11949), licenseInfo.AdfsRolesCount, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage20));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.ActiveDirectories, TLanguage.GetString(3587), licenseInfo.iNumOfActiveDirectories, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage8));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.FailoverDirectories, TLanguage.GetString(8175), licenseInfo.FailoverDirectories, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage203));
            // IntrusionUnits is passed again here, with the count and a different label; for
            // example, a count of 4 yields the true entry above plus this one holding 4.
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.IntrusionUnits, TLanguage.GetString(5863), licenseInfo.iNumOfIntrusionUnits, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage262));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.Input, TLanguage.GetString(1438), licenseInfo.iNumOfInputs, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage255));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.Output, TLanguage.GetString(1439), licenseInfo.iNumOfOutputs, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage327));
            securityCenterLicenseItems.AddLicenseInfo(LicenseItem.CashRegisters, TLanguage.GetString(3279), licenseInfo.iNumOfCashRegisters, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage79));

            // OrderBy sorts by Name and is stable, so entries with equal names keep the order they
            // were added in; the sorted entries are then appended one by one to the inherited
            // LicenseList.
            foreach (var option in securityCenterLicenseItems.OrderBy(i => i.Name))
            {
                LicenseList.Add(option);
            }
        }
        #endregion Methods
    }
}
