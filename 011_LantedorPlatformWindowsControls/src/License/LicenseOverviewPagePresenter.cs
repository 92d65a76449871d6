namespace Lantedor.Platform.Windows.Controls.License
{
    using System;
    using System.Reflection;
    using System.Windows;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.License;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Sentinel.Resources;
	using Lantedor.Synergis.Common.Interfaces.License;
    using Lantedor.Workspace;

    using ApplicationType = Lantedor.Synergis.Common.Enumerations.ApplicationType;
    using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
	using ExpirationStatus = Lantedor.Synergis.Common.Enumerations.ExpirationStatus;
	using LicensePlan = Lantedor.Synergis.Common.Enumerations.LicensePlan;

    /// <summary>
    /// LicenseOverviewPagePresenter class
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseOverviewPagePresenter : LicensePagePresenter
    {
        #region Attributes

        private const int AboutToExpire = 7;
	    private ILicensingService m_licensingService;

		/// <summary>
		/// Company name dependency property
		/// </summary>
		public static readonly DependencyProperty CompanyNameValueProperty =
                DependencyProperty.Register("CompanyNameValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Expiration status dependency property
        /// </summary>
        public static readonly DependencyProperty ExpirationStatusValueProperty =
                DependencyProperty.Register("ExpirationStatusValue", typeof(ExpirationStatus), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(default(ExpirationStatus)));

		/// <summary>
		/// Subscription Expiration status dependency property
		/// </summary>
		public static readonly DependencyProperty SubscriptionExpirationProperty =
				DependencyProperty.Register("SubscriptionExpiration", typeof(ExpirationStatus), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(ExpirationStatus.OK));

		/// <summary>
		/// Expiration value dependency property
		/// </summary>
		public static readonly DependencyProperty ExpirationValueProperty =
                DependencyProperty.Register("ExpirationValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

	    public static readonly DependencyProperty IsOnlineSmaProperty =
		    DependencyProperty.Register("IsOnlineSma", typeof(bool), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(false));

		/// <summary>
		/// SMA Expiration value dependency property
		/// </summary>
		public static readonly DependencyProperty SmaExpirationProperty =
                DependencyProperty.Register("SmaExpiration", typeof(DateTime), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(DateTime.MinValue, OnPropertySmaExpirationChanged));

        /// <summary>
        /// SMA Expiration status dependency property
        /// </summary>
        public static readonly DependencyProperty SmaExpirationStatusValueProperty =
                DependencyProperty.Register("SmaExpirationStatusValue", typeof(ExpirationStatus), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(default(ExpirationStatus)));

        /// <summary>
        /// SMA Expiration value dependency property
        /// </summary>
        public static readonly DependencyProperty SmaExpirationValidProperty =
                DependencyProperty.Register("SmaExpirationValid", typeof(bool), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(true));

        /// <summary>
        /// SMA Expiration value dependency property
        /// </summary>
        public static readonly DependencyProperty SmaExpirationValueProperty =
                DependencyProperty.Register("SmaExpirationValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// SMA number dependency property
        /// </summary>
        public static readonly DependencyProperty SmaNumberProperty =
                DependencyProperty.Register("SmaNumber", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// SMA type dependency property
        /// </summary>
        public static readonly DependencyProperty SmaTypeProperty =
                DependencyProperty.Register("SmaType", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Package name dependency property
        /// </summary>
        public static readonly DependencyProperty PackageNameValueProperty =
                DependencyProperty.Register("PackageNameValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// System ID dependency property
        /// </summary>
        public static readonly DependencyProperty SystemIdValueProperty =
                DependencyProperty.Register("SystemIdValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

	    public static readonly DependencyProperty TechnicalSupportValueProperty =
                DependencyProperty.Register("TechnicalSupportValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

		/// <summary>Current plan dependency property.</summary>
		public static readonly DependencyProperty CurrentPlanProperty =
				DependencyProperty.Register("CurrentPlan", typeof(LicensePlan), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(LicensePlan.None));

		/// <summary>Subscription expiration value property.</summary>
		public static readonly DependencyProperty SubscriptionExpirationValueProperty =
				DependencyProperty.Register("SubscriptionExpirationValue", typeof(string), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(string.Empty));

		/// <summary>Show subscription information property.</summary>
		public static readonly DependencyProperty ShowSubscriptionLicenseProperty =
				DependencyProperty.Register("ShowSubscriptionLicense", typeof(bool), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(false));

		/// <summary>Is the subscription expired.</summary>
		public static readonly DependencyProperty SubscriptionIsExpiredProperty =
				DependencyProperty.Register("SubscriptionIsExpired", typeof(bool), typeof(LicenseOverviewPagePresenter), new PropertyMetadata(false));
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOverviewPagePresenter" /> class.
        /// </summary>
        public LicenseOverviewPagePresenter()
        {
            Name = TLanguage.GetString(1133); // Overview
        }

        #region Properties

        /// <summary>
        /// Gets or sets the value of the company name in the current license information.
        /// </summary>
        public string CompanyNameValue
        {
            get { return (string)GetValue(CompanyNameValueProperty); }
            set { SetValue(CompanyNameValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the expiration status in the current license information.
        /// </summary>
        public ExpirationStatus ExpirationStatusValue
        {
            get { return (ExpirationStatus)GetValue(ExpirationStatusValueProperty); }
            set { SetValue(ExpirationStatusValueProperty, value); }
        }

		/// <summary>
		/// Gets or sets the value of the expiration status in the current license information.
		/// </summary>
		public ExpirationStatus SubscriptionExpiration
		{
			get { return (ExpirationStatus)GetValue(SubscriptionExpirationProperty); }
			set { SetValue(SubscriptionExpirationProperty, value); }
		}

        /// <summary>
        /// Gets or sets the value of the expiration in the current license information.
        /// </summary>
        public string ExpirationValue
        {
            get { return (string)GetValue(ExpirationValueProperty); }
            set { SetValue(ExpirationValueProperty, value); }
        }


	    public bool IsOnlineSma
	    {
		    get { return (bool)GetValue(IsOnlineSmaProperty); }
		    set { SetValue(IsOnlineSmaProperty, value); }
	    }

		/// <summary>
		/// Gets or sets the value of the Sma expiration in the current license information.
		/// </summary>
		public DateTime SmaExpiration
        {
            get { return (DateTime)GetValue(SmaExpirationProperty); }
            set { SetValue(SmaExpirationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Sma expiration status in the current license information.
        /// </summary>
        public ExpirationStatus SmaExpirationStatusValue
        {
            get { return (ExpirationStatus)GetValue(SmaExpirationStatusValueProperty); }
            set { SetValue(SmaExpirationStatusValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Sma expiration in the current license information.
        /// </summary>
        public bool SmaExpirationValid
        {
            get { return (bool)GetValue(SmaExpirationValidProperty); }
            set { SetValue(SmaExpirationValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Sma expiration in the current license information.
        /// </summary>
        public string SmaExpirationValue
        {
            get { return (string)GetValue(SmaExpirationValueProperty); }
            set { SetValue(SmaExpirationValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Sma number in the current license information.
        /// </summary>
        public string SmaNumber
        {
            get { return (string)GetValue(SmaNumberProperty); }
            set { SetValue(SmaNumberProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Sma type in the current license information.
        /// </summary>
        public string SmaType
        {
            get { return (string)GetValue(SmaTypeProperty); }
            set { SetValue(SmaTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the package name in the current license information.
        /// </summary>
        public string PackageNameValue
        {
            get { return (string)GetValue(PackageNameValueProperty); }
            set { SetValue(PackageNameValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the system ID in the current license information.
        /// </summary>
        public string SystemIdValue
        {
            get { return (string)GetValue(SystemIdValueProperty); }
            set { SetValue(SystemIdValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the technical support in the current license information.
        /// </summary>
        public string TechnicalSupportValue
        {
            get { return (string)GetValue(TechnicalSupportValueProperty); }
            set { SetValue(TechnicalSupportValueProperty, value); }
        }

		///<summary>Gets or sets the current plan.</summary>
		public LicensePlan CurrentPlan
		{
			get { return (LicensePlan)GetValue(CurrentPlanProperty); }
			set { SetValue(CurrentPlanProperty, value); }
		}

		///<summary>Gets or sets a value indicating whether showing the subscription license.</summary>
		public bool ShowSubscriptionLicense
		{
			get { return (bool)GetValue(ShowSubscriptionLicenseProperty); }
			set { SetValue(ShowSubscriptionLicenseProperty, value); }
		}

		///<summary>Gets or sets the Subscription expiration value.</summary>
		public string SubscriptionExpirationValue
		{
			get { return (string)GetValue(SubscriptionExpirationValueProperty); }
			set { SetValue(SubscriptionExpirationValueProperty, value); }
		}

		///<summary>Gets or sets a value indicating whether the subscription is expired.</summary>
		public bool SubscriptionIsExpired
		{
			get { return (bool)GetValue(SubscriptionIsExpiredProperty); }
			set { SetValue(SubscriptionIsExpiredProperty, value); }
		}

		/// <summary>Gets the workspace.</summary>
		/// <value>The workspace.</value>
		public IWorkspace Workspace { get; private set; }
        #endregion

        /// <summary>Initializes the specified workspace.</summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Updates the license.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        public override void UpdateLicense(ITLicenseInfo licenseInfo)
        {
            if (licenseInfo == null)
            {
                return;
            }

            SystemIdValue = licenseInfo.szSystemID;
            CompanyNameValue = licenseInfo.szCompany;
            TechnicalSupportValue = licenseInfo.szTechnicalSupport;
            PackageNameValue = licenseInfo.szPackageName;
            SmaNumber = licenseInfo.szSmaNumber;
            SmaType = licenseInfo.szSmaType;
            UpdateSubscriptionLicenseInformation(licenseInfo.AdditionalInformation);

			var dateExpiration = new DateTime(licenseInfo.dateFinish.Ticks, DateTimeKind.Utc);
			ExpirationValue = GetExpirationDateDescription(dateExpiration);
            ExpirationStatusValue = GetExpirationStatus(dateExpiration);

			IsOnlineSma = false;

			SmaExpiration = new DateTime(licenseInfo.smaExpirationDate.Ticks, DateTimeKind.Utc);

			if (Workspace.ApplicationType == ApplicationType.CardholderManagement) 
			{
				m_licensingService = Workspace.Services.Get<ILicensingService>();
				if (m_licensingService != null)
				{
					//Since we might have just activated the license, try to fetch the SMA from web.
					m_licensingService.BeginGetSystemSma(licenseInfo, new AsyncCallback(OnGetSystemSmaCompleted), null);
				}
			}
		}

        private void UpdateSubscriptionLicenseInformation(string additionalInformation)
        {
            ShowSubscriptionLicense = false;
            SubscriptionIsExpired = false;
            SubscriptionExpiration = ExpirationStatus.OK;

            if (string.IsNullOrWhiteSpace(additionalInformation))
            {
                return;
            }

            var subscription = Interfaces.License.XmlSubscriptionInformation.Deserialize(additionalInformation);
            if (subscription != null && subscription.IsSubscriptionValid())
            {
                CurrentPlan = subscription.GetPlan();

                var dateExpiration = new DateTime(subscription.GetExpirationDate().Ticks, DateTimeKind.Local);
                var now = DateTime.Now;
                var days = (dateExpiration - now).Days;
                if (days <= 0 && dateExpiration < now)
                {
                    SubscriptionIsExpired = true;
                    SubscriptionExpiration = ExpirationStatus.Alarm;
                }

                SubscriptionExpirationValue = GetSubscriptionExpirationDateDescription(dateExpiration);
                ShowSubscriptionLicense = true;
            }
        }

        private static string GetSubscriptionExpirationDateDescription(DateTime dateExpiration)
        {
            var dateExpirationDescription = dateExpiration.Equals(DateTime.MaxValue) || dateExpiration.Year == 9999
                ? TLanguage.GetString(1436) // Unlimited
                : dateExpiration.ToShortDateString();

            return dateExpirationDescription;
        }

        private static string GetExpirationDateDescription(DateTime dateExpiration)
        {
            string dateExpirationDescription;
                
            if (dateExpiration.Equals(DateTime.MaxValue))
            {
                dateExpirationDescription = TLanguage.GetString(1436); // Unlimited
            }
            else if (dateExpiration.Equals(DateTime.MinValue))
            {
                dateExpirationDescription = TLanguage.GetString(4653); // Expired
            }
            else
            {
                dateExpirationDescription = dateExpiration.ToLocalTime().ToShortDateString();
            }

            return dateExpirationDescription;
        }

        private static string GetSmaExpirationDateDescription(DateTime dateExpiration)
        {
            return dateExpiration.Equals(DateTime.MinValue)
                ? TLanguage.GetString(4653) //Expired
                : GetExpirationDateDescription(dateExpiration);
        }

        private static ExpirationStatus GetExpirationStatus(DateTime dateExpiration)
        {
            if (dateExpiration < DateTime.Now)
            {
                return ExpirationStatus.Alarm;
            }

            if (DateTime.Now > dateExpiration.AddDays(-AboutToExpire))
            {
                return ExpirationStatus.Warning;
            }

            return ExpirationStatus.OK;
        }

        private static ExpirationStatus GetSmaExpirationStatus(DateTime dateExpiration)
        {
            return dateExpiration < DateTime.Now ? ExpirationStatus.Warning : ExpirationStatus.OK;
        }

        private void OnSmaExpirationChanged()
        {
            SmaExpirationValue = GetSmaExpirationDateDescription(SmaExpiration);

            SmaExpirationValid = SmaExpiration.Year > 1;
            SmaExpirationStatusValue = GetSmaExpirationStatus(SmaExpiration);
        }

        private static void OnPropertySmaExpirationChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as LicenseOverviewPagePresenter;
            if (presenter != null)
            {
                presenter.OnSmaExpirationChanged();
            }
        }

        private void OnGetSystemSmaCompleted(IAsyncResult ar)
        {
            var smaValue = m_licensingService.EndGetSystemSma(ar);
            if (smaValue != null)
            {
                //If an end date is returned by the web service, use it instead of the value of the license.
                if (smaValue.EndDate != null)
                {
                    Action OnCompleted =
                        () =>
                        {
                            SmaExpiration = smaValue.EndDate.GetValueOrDefault();
	                        IsOnlineSma = true;
                        };
                    Dispatcher.BeginInvoke(OnCompleted);
                }
            }

        }
    }
}
