using System.Collections.Generic;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Configurations;
using Define = Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Application;
using ProductUpdate = Lantedor.Windows.Data.Application.ProductUpdate;

namespace Lantedor.Synergis.Windows.Data.Application
{
    /// <summary>
    /// Abstract class that handles the translation of the Content.
    /// </summary>
    public abstract class PlatformApplicationData : ApplicationData
    {
        #region Public properties

        /// <summary>
        /// The copyright.
        /// </summary>
        public override string Copyright => TTrademark.GetString(15);

        /// <summary>
        /// Gets the edition of the application.
        /// </summary>
        /// <value>
        /// The edition.
        /// </value>
        public override string Edition
        {
            get
            {
                var branding = Branding.Current;
                if (branding != null && branding != Branding.Empty)
                {
                    return branding.Edition;
                }
                if (FeatureAvailabilityManager.IsSecurityCenterCompact)
                {
                    return TLanguage.GetString(12526);
                }
                return base.Edition;
            }
        }

        /// <summary>
        /// Gets the updates installed on the current machine.
        /// </summary>
        public override IList<ProductUpdate> Updates
        {
            get
            {
                var updates = new List<ProductUpdate>();

                var configuration = Define.Product.GetCurrentInstalledProduct();
                if (configuration != null)
                {
                    foreach (var installedUpdate in configuration.InstalledUpdates)
                    {
                        updates.Add(new ProductUpdate(installedUpdate.DisplayedName, installedUpdate.InstallDate));
                    }
                }

                return updates;
            }
        }

        /// <summary>
        /// Gets the product version.
        /// </summary>
        /// <value>
        /// The product version.
        /// </value>
        public override string ProductVersion
        {
            get
            {
                Product configuration = Define.Product.GetCurrentInstalledProduct();
                return configuration != null ? configuration.Version : "0.0.0.0";
            }
        }

        /// <summary>
        /// Get the product short title.
        /// </summary>
        public override string ShortTitle => Title;

        /// <summary>
        /// Gets VersionString
        /// </summary>
        public override string VersionString => TLanguage.GetString(1354); // SC
        #endregion
    }
}
