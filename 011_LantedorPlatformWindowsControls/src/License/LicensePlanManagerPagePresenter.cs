/*
 * Presents the Plan Manager license options. The constructor sets the page icon and a fixed name.
 * The SetLicenceOptions override builds four options from the license info (basic, advanced map,
 * GIS and ArcGIS), each with a localized label and the same small map image. It then appends them
 * to the inherited LicenseList, sorted by name.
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

    /// <summary>
    /// Presenter for the plan manager license options
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicensePlanManagerPagePresenter : OptionsLicensePagePresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensePlanManagerPagePresenter"/> class.
        /// </summary>
        public LicensePlanManagerPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(Images.BrandImage.PlanManager);
            Name = "Plan Manager";
        }

        /// <summary>
        /// Fills the list of plan manager license options
        /// </summary>
        /// <param name="licenseInfo">License info</param>
        protected override void SetLicenceOptions(ITLicenseInfo licenseInfo)
        {
            // Options are gathered in a separate list first so they can be sorted before any of
            // them reaches LicenseList.
            var options = new LicenseOptionList();
            options.AddLicenseInfo(LicenseItem.PlanManagerBasic, TLanguage.GetString(8176), licenseInfo.PlanManagerBasic, ImageProvider.GetImageUriString(Images.SmallImage.Map));
            options.AddLicenseInfo(LicenseItem.PlanManagerAdvancedMap, TLanguage.GetString(8177), licenseInfo.PlanManagerAdvancedMap, ImageProvider.GetImageUriString(Images.SmallImage.Map));
            options.AddLicenseInfo(LicenseItem.PlanManagerGIS, TLanguage.GetString(8178), licenseInfo.PlanManagerGIS, ImageProvider.GetImageUriString(Images.SmallImage.Map));
            options.AddLicenseInfo(LicenseItem.PlanManagerArcGIS, TLanguage.GetString(13396), licenseInfo.PlanManagerArcGIS, ImageProvider.GetImageUriString(Images.SmallImage.Map));

            // Sorting by Name uses the localized labels, so the displayed order can differ between
            // languages; LicenseList is only appended to here, never cleared.
            foreach (LicenseOption option in options.OrderBy(i => i.Name))
            {
                LicenseList.Add(option);
            }
        }
    }
}
