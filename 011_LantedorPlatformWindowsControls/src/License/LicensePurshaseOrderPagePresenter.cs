namespace Lantedor.Platform.Windows.Controls.License
{
    using System;
    using System.Reflection;
    using System.Windows;

    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// LicensePurshaseOrderPagePresenter class
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicensePurshaseOrderPagePresenter : LicensePagePresenter
    {
        #region Attributes
        /// <summary>
        /// Web content dependency property.
        /// </summary>
        public static readonly DependencyProperty WebContentProperty =
                DependencyProperty.Register("WebContent", typeof(XslPage), typeof(LicensePurshaseOrderPagePresenter), new UIPropertyMetadata(null));
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensePurshaseOrderPagePresenter" /> class.
        /// </summary>
        public LicensePurshaseOrderPagePresenter()
        {
            Name = TLanguage.GetString(4632); // Purchases
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the licensing web content.
        /// </summary>
        public XslPage WebContent
        {
            get { return (XslPage)GetValue(WebContentProperty); }
            set { SetValue(WebContentProperty, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Updates the license.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        public override void UpdateLicense(ITLicenseInfo licenseInfo)
        {
            try
            {
                WebContent = new XslPage(licenseInfo.szPurchaseOrderContent, licenseInfo.szPurchaseOrderView);
            }
            catch (Exception)
            {
                //cannot create Xslpage
            }
        }
        #endregion
    }
}
