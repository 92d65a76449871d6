/*
 * Fills an options license page from the license info handed to SetLicenceOptions. The constructor
 * sets the page icon and a TLanguage name. The override builds a separate LicenseOptionList of
 * eleven entries, each with a TLanguage label, a value taken from the license and the same image.
 * It then appends the entries to the inherited LicenseList ordered by name. Because that order
 * comes from the label text, it can differ between languages.
 */
using System.Linq;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.License
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Holds no state of its own; everything it produces goes into the base class's Icon, Name and
    /// LicenseList.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseMissionControlPagePresenter : OptionsLicensePagePresenter
    {
        /// <summary>
        /// The icon and the name are the same image and the same TLanguage string (12420) that the
        /// first license entry uses.
        /// </summary>
        public LicenseMissionControlPagePresenter()
        {
            this.Icon = ImageProvider.GetImageSource(Images.BrandImage.MetroMissionControl);
            this.Name = TLanguage.GetString(12420);
        }

        /// <summary>
        /// Must set the license info
        /// </summary>
        /// <param name="licenseInfo"></param>
        protected override void SetLicenceOptions(Lantedor.Sentinel.Common.Interfaces.License.ITLicenseInfo licenseInfo)
        {
            // Entries are collected in a separate list first, so they can be sorted before any of
            // them reaches LicenseList.
            var result = new LicenseOptionList();
            // This count is reduced to a yes/no value: any non-zero count, for example 3, is
            // passed as true, and 0 as false.
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfIncidentManagers, TLanguage.GetString(12420),
                licenseInfo.NumberOfIncidentManagers != 0, ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            // The remaining entries pass the license value unchanged, so each one uses whichever
            // AddLicenseInfo overload matches that value's type.
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfMCDataPoints, TLanguage.GetString(13594), licenseInfo.NumberOfMCDataPoints,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfMCOperatorConnections, TLanguage.GetString(13595), licenseInfo.NumberOfMCOperatorConnections,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfMCIncidentTypes, TLanguage.GetString(13596), licenseInfo.NumberOfMCIncidentTypes,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.MissionControlDynamicDocumentManagement, TLanguage.GetString(13607), licenseInfo.MissionControlDynamicDocumentManagement,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfMCDynamicDocuments, TLanguage.GetString(13597), licenseInfo.NumberOfMCDynamicDocuments,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.MissionControlIncidentExport, TLanguage.GetString(13598), licenseInfo.MissionControlIncidentExport,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.MissionControlRulesEngine, TLanguage.GetString(13599), licenseInfo.MissionControlRulesEngine,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfMCWorkflows, TLanguage.GetString(13600), licenseInfo.NumberOfMCWorkflows,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.MissionControlIncidentLinking, TLanguage.GetString(13601), licenseInfo.MissionControlIncidentLinking,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));
            result.AddLicenseInfo(Platform.Interfaces.License.LicenseItem.NumberOfMCOperatingProcedures, TLanguage.GetString(13602), licenseInfo.NumberOfMCOperatingProcedures,
                ImageProvider.GetImageUriString(Images.BrandImage.MetroMissionControl));

            // OrderBy is a stable sort, so two entries with equal names keep the order in which
            // they were added. The loop appends to LicenseList without clearing it first.
            foreach (var option in result.OrderBy(i => i.Name))
            {
                LicenseList.Add(option);
            }
        }
    }
}
