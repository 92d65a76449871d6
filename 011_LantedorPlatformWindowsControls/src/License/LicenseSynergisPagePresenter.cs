/*
 * Builds the Synergis page of the license view in the same way as the Security Center presenter.
 * The constructor sets the page icon and localized name, and the SetLicenceOptions override
 * converts an ITLicenseInfo into localized entries, each tagged with an icon. Entries go into a
 * local LicenseOptionList and are then appended to the inherited LicenseList ordered by name, so
 * the call order does not set the display order.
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
    /// Presenter for the license Synergis page.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseSynergisPagePresenter : OptionsLicensePagePresenter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseSynergisPagePresenter" /> class.
        /// </summary>
        public LicenseSynergisPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(Images.BrandImage.BrandImage9);
            Name = TLanguage.GetString(4633);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Fills the list with synergis options.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        protected override void SetLicenceOptions(ITLicenseInfo licenseInfo)
        {
            LicenseOptionList synergisLicenseItems = new LicenseOptionList();

            // This Cardholder entry is a yes/no value derived from the count: an iNumOfCardholders
            // of 0 gives false, and any positive count gives true.
            synergisLicenseItems.AddLicenseInfo(LicenseItem.Cardholder, TLanguage.GetString(8572), licenseInfo.iNumOfCardholders > 0, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage375));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.CSVImport, TLanguage.GetString(1932), licenseInfo.fCSVImport, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage248));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.Antipassback, TLanguage.GetString(1361), licenseInfo.fAntipassback, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage24));
            // Max occupancy and people counting reuse the anti-passback icon.
            synergisLicenseItems.AddLicenseInfo(LicenseItem.MaxOccupancy, TLanguage.GetString(14298), licenseInfo.fMaxOccupancy, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage24));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.PeopleCount, TLanguage.GetString(1366), licenseInfo.fPeopleCounting, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage24));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.Badge, TLanguage.GetString(2184), licenseInfo.fBadge, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage38));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.USBReader, TLanguage.GetString(2396), licenseInfo.fUSBReader, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage566));
            // Smart card encoding shares the badge icon.
            synergisLicenseItems.AddLicenseInfo(LicenseItem.SmartCardEncoding, TLanguage.GetString(13463), licenseInfo.SmartCardEncoding, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage38));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.Visitors, TLanguage.GetString(4513), licenseInfo.fVisitors, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage584));
            // Cardholder is passed a second time, now with the raw count and its own label; for
            // example, a count of 250 yields both the true entry above and this one holding 250.
            synergisLicenseItems.AddLicenseInfo(LicenseItem.Cardholder, TLanguage.GetString(1356), licenseInfo.iNumOfCardholders, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage67));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.Reader, TLanguage.GetString(425), licenseInfo.iNumOfReaders, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage381));
            // The label is built by filling a trademark string into the placeholder of format
            // string 1358; the next call uses the same template filled with language string 7848,
            // so both labels follow one pattern.
            synergisLicenseItems.AddLicenseInfo(LicenseItem.AccessManager, string.Format(TLanguage.GetString(1358), TTrademark.GetString(27)), licenseInfo.iNumOfController, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage469));
            synergisLicenseItems.AddLicenseInfo(LicenseItem.EntitySynchronizers, string.Format(TLanguage.GetString(1358), TLanguage.GetString(7848)), licenseInfo.EntitySyncronizers, ImageProvider.GetImageUriString(Images.SmallImage.SmallImage230));

            // Ordering by Name merges the yes/no entries and the counts into one list before they
            // reach LicenseList.
            foreach (var option in synergisLicenseItems.OrderBy(i => i.Name))
            {
                LicenseList.Add(option);
            }
        }

        #endregion Methods
    }
}
