using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Lantedor.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.SDKCertificate;
using System.Windows;
using Lantedor.Synergis.Configuration.Sections;
using Lantedor.Synergis.Configuration;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Presenter for the certificates provided by the license file
    /// </summary>
    public class LicenseCertificatesPresenter : LicensePagePresenter
    {
        /// <summary>
        /// Certificates information, including usage
        /// </summary>
        public ObservableCollection<SdkCertificateUsageInfo> SdkCertificateUsageInfos
        {
            get { return (ObservableCollection<SdkCertificateUsageInfo>)GetValue(SdkCertificateUsageInfosProperty); }
            set { SetValue(SdkCertificateUsageInfosProperty, value); }
        }

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty SdkCertificateUsageInfosProperty = DependencyProperty.Register("SdkCertificateUsageInfos", typeof(ObservableCollection<SdkCertificateUsageInfo>), typeof(LicenseCertificatesPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Event raised each time the list of certificates is constructed
        /// </summary>
        public event NotifyCollectionChangedEventHandler LicenseSdkCertificateUsageInfosChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseCertificatesPresenter"/> class.
        /// </summary>
        public LicenseCertificatesPresenter()
        {
            Name = TLanguage.GetString(7225);

            SdkCertificateUsageInfos = new ObservableCollection<SdkCertificateUsageInfo>();
            SdkCertificateUsageInfos.CollectionChanged += OnCertificateListCollectionChanged;
        }

        /// <summary>
        /// Updates the list of certificates
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnCertificateListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsContainingSupportedLicenses = SdkCertificateUsageInfos.Count > 0;

            if (LicenseSdkCertificateUsageInfosChanged != null)
            {
                LicenseSdkCertificateUsageInfosChanged(this, e);
            }
        }

        /// <summary>
        /// Updates the license info
        /// </summary>
        /// <param name="licenseInfo">License info</param>
        public override void UpdateLicense(ITLicenseInfo licenseInfo)
        {
            ExtractCertificateInfo(licenseInfo);
        }

        /// <summary>
        /// Updates the license
        /// </summary>
        /// <param name="config">The config.</param>
        public override void UpdateLicenseUsage(IBOSystemConfiguration config)
        {
            UpdateLicenseUsage(config, false);
        }

        /// <summary>
        /// Extracts the certificates information from the license
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        private void ExtractCertificateInfo(ITLicenseInfo licenseInfo)
        {
            if (licenseInfo == null)
            {
                return;
            }

            SdkCertificateUsageInfos.Clear();

            LoadCertificateUsageInfos(licenseInfo.GetCertificates());
        }

        /// <summary>
        /// Loads the certificate usage infos.
        /// </summary>
        /// <param name="certificates">The certificates.</param>
        private void LoadCertificateUsageInfos(IEnumerable<SDKCertificateInfo> certificates)
        {
            if (SdkCertificateUsageInfos != null)
            {
                SdkCertificateUsageInfos.CollectionChanged -= OnCertificateListCollectionChanged;
            }

            SdkCertificateUsageInfos = new ObservableCollection<SdkCertificateUsageInfo>();
            SdkCertificateUsageInfos.CollectionChanged += OnCertificateListCollectionChanged;

            var temp = new List<SdkCertificateUsageInfo>();

            foreach (var info in certificates)
            {
                temp.Add(new SdkCertificateUsageInfo { Certificate = info, CurrentUsage = 0 });
            }

            SdkCertificateUsageInfos.AddRange(temp.OrderBy(i => i.Certificate.ApplicationName));
        }

        /// <summary>
        /// Updates the license usage.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="isCertificateFetchedOnce">if set to <c>true</c> [is certificate fetched once].</param>
        private void UpdateLicenseUsage(IBOSystemConfiguration config, bool isCertificateFetchedOnce)
        {
            if (config.Certificates.Count != SdkCertificateUsageInfos.Count && !isCertificateFetchedOnce)
            {
                LoadCertificateUsageInfos(config.License.GetCertificates());
                UpdateLicenseUsage(config, true);

                return;
            }

            foreach (var item in SdkCertificateUsageInfos)
            {
                if (!config.Certificates.Contains(item.Certificate.ApplicationId) && !isCertificateFetchedOnce)
                {
                    LoadCertificateUsageInfos(config.License.GetCertificates());
                    UpdateLicenseUsage(config, true);

                    return;
                }

                item.CurrentUsage = config.GetCertificateUsage(item.Certificate.ApplicationId);
            }
        }

        /// <summary>
        /// Pair. Usage limit and current usage of a certificate.
        /// </summary>
        public class SdkCertificateUsageInfo : DependencyObject
        {
            /// <summary>
            /// Dependency property
            /// </summary>
            public static readonly DependencyProperty CertificateProperty = DependencyProperty.Register("Certificate", typeof(SDKCertificateInfo), typeof(SdkCertificateUsageInfo), new UIPropertyMetadata(null));

            /// <summary>
            /// Dependency property
            /// </summary>
            public static readonly DependencyProperty CurrentUsageProperty = DependencyProperty.Register("CurrentUsage", typeof(int), typeof(SdkCertificateUsageInfo), new UIPropertyMetadata(0));

            /// <summary>
            /// Gets or sets the certificate
            /// </summary>
            public SDKCertificateInfo Certificate
            {
                get { return (SDKCertificateInfo)GetValue(CertificateProperty); }
                set { SetValue(CertificateProperty, value); }
            }

            /// <summary>
            /// Gets or sets the current usage for the certificate
            /// </summary>
            public int CurrentUsage
            {
                get { return (int)GetValue(CurrentUsageProperty); }
                set { SetValue(CurrentUsageProperty, value); }
            }
        }
    }
}
