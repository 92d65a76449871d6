/*
 * Shows license expiration warnings for a workspace by turning the system license's finish date
 * into bindable flags and a day count. Initialize sets up a one-minute DispatcherTimer, loads
 * thresholds from configuration and subscribes to the proxy's log-on, log-off and invalidation
 * events. Every one of these paths ends in UpdateExpirationInfo, which reads the license only for
 * a logged-on administrator and then posts either Refresh or a reset of the flags to the control's
 * dispatcher. Clicking a warning hides it through the dismiss flags, then shows a message box that
 * can open the about page or store a choice to stop the notification. Dispose detaches the proxy
 * handlers that Initialize attached.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Configuration.Sections;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Workspace.Options;
using Lantedor.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Commands;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    ///     Interaction logic for LicenseExpirationCtl.xaml
    /// </summary>
    public partial class LicenseExpirationCtl : UserControl, IDisposable
    {
        /// <summary>
        /// If more days than that remain before grace period, no need to display anything
        /// </summary>
        public int GracePeriod
        {
            // Set to 7 in the constructor; Initialize does not read it from the configuration
            // section, so it keeps that value.
            get; 
            private set;
        }

        /// <summary>
        /// Registered with a false default. Refresh sets it when fewer than GracePeriod days
        /// remain, which includes any time after the finish date because the span is then negative.
        /// The dispatched reset clears it when no license could be read.
        /// </summary>
        public static readonly DependencyProperty IsGracePeriodProperty = DependencyProperty.Register(nameof(IsGracePeriod), 
            typeof(bool), typeof(LicenseExpirationCtl), new PropertyMetadata(false));

        public bool IsGracePeriod
        {
            get { return (bool)GetValue(IsGracePeriodProperty); }
            set { SetValue(IsGracePeriodProperty, value); }
        }

        /// <summary>
        /// Set by Refresh when the finish date is still ahead but closer than
        /// LicenseExpirationThreshold days. Cleared by the close handler and by the reset path.
        /// </summary>
        public static readonly DependencyProperty IsLicenseAboutToExpireProperty = DependencyProperty.Register(nameof(IsLicenseAboutToExpire),
            typeof(bool), typeof(LicenseExpirationCtl));

        public bool IsLicenseAboutToExpire
        {
            get { return (bool)GetValue(IsLicenseAboutToExpireProperty); }
            set { SetValue(IsLicenseAboutToExpireProperty, value); }
        }

        /// <summary>
        /// True once the current UTC time is past the license finish date. It and the
        /// about-to-expire state cannot both be set by one Refresh, because Refresh picks only one
        /// branch.
        /// </summary>
        public static readonly DependencyProperty IsLicenseExpiredProperty = DependencyProperty.Register(nameof(IsLicenseExpired),
            typeof(bool), typeof(LicenseExpirationCtl));

        public bool IsLicenseExpired
        {
            get { return (bool)GetValue(IsLicenseExpiredProperty); }
            set { SetValue(IsLicenseExpiredProperty, value); }
        }

        /// <summary>
        /// Cleared, together with IsSMAExpired, by OnSMAExpirationButtonClose when the user acts on
        /// the SMA warning.
        /// </summary>
        public static readonly DependencyProperty IsSMAAboutToExpireProperty = DependencyProperty.Register(nameof(IsSMAAboutToExpire), typeof(bool), typeof(LicenseExpirationCtl));

        public bool IsSMAAboutToExpire
        {
            get { return (bool)GetValue(IsSMAAboutToExpireProperty); }
            set { SetValue(IsSMAAboutToExpireProperty, value); }
        }

        public static readonly DependencyProperty IsSMAExpiredProperty = DependencyProperty.Register(nameof(IsSMAExpired), typeof(bool), typeof(LicenseExpirationCtl));

        public bool IsSMAExpired
        {
            get { return (bool)GetValue(IsSMAExpiredProperty); }
            set { SetValue(IsSMAExpiredProperty, value); }
        }

        /// <summary>
        /// Whole days left, truncated. Refresh updates it only in the about-to-expire branch, so in
        /// the expired and far-off cases it keeps its previous value. Example: 10.8 days left with
        /// the default threshold of 14 gives 10.
        /// </summary>
        public static readonly DependencyProperty NumberOfDaysBeforeLicenseExpirationProperty = 
            DependencyProperty.Register(nameof(NumberOfDaysBeforeLicenseExpiration), typeof(int), typeof(LicenseExpirationCtl));

        public int NumberOfDaysBeforeLicenseExpiration
        {
            get { return (int)GetValue(NumberOfDaysBeforeLicenseExpirationProperty); }
            set { SetValue(NumberOfDaysBeforeLicenseExpirationProperty, value); }
        }

        /// <summary>
        /// Read by both SMA click handlers to fill their message text; a date already passed is
        /// held here as a negative count.
        /// </summary>
        public static readonly DependencyProperty NumberOfDaysBeforeSMAExpirationProperty = DependencyProperty.Register(nameof(NumberOfDaysBeforeSMAExpiration), typeof(int), typeof(LicenseExpirationCtl));

        public int NumberOfDaysBeforeSMAExpiration
        {
            get { return (int)GetValue(NumberOfDaysBeforeSMAExpirationProperty); }
            set { SetValue(NumberOfDaysBeforeSMAExpirationProperty, value); }
        }

        /// <summary>
        ///     A more generic name would be a number of days when we start to pester the user. However, that's
        ///     the kind of name people don't grok on the first reading... License expiration threshold is quite
        ///     clear.
        /// </summary>
        public int LicenseExpirationThreshold
        {
            // Defaults to 14. Refresh compares strictly against this many days, so exactly 14.0
            // days left does not yet count as about to expire.
            get; 
            private set;
        }

        /// <summary>
        /// Defaults to true. The setter is private, so only the constructor and the configuration
        /// section read in Initialize change it.
        /// </summary>
        public static readonly DependencyProperty ShowNotificationsProperty = DependencyProperty.Register(nameof(ShowNotifications), typeof(bool), typeof(LicenseExpirationCtl), new PropertyMetadata(true));

        public bool ShowNotifications
        {
            get { return (bool)GetValue(ShowNotificationsProperty); }
            private set { SetValue(ShowNotificationsProperty, value); }
        }

        /// <summary>
        /// Defaults to 30, and is replaced by the licensing section's value when Initialize finds
        /// that section; the two properties below follow the same pattern with 180 and true.
        /// </summary>
        public int SmaExpirationThreshold
        {
            get; 
            private set;
        }

        public int IgnoreSmaExpirationThreshold
        {
            get; 
            private set;
        }

        public bool SmaFallbackOnLicense
        {
            get; 
            private set;
        }

        /// <summary>
        /// Created once with the control. Initialize gives it a one-minute interval and its tick
        /// handler, log-on starts it and log-off stops it. Being a DispatcherTimer, its Tick runs
        /// on the control's dispatcher thread.
        /// </summary>
        private readonly DispatcherTimer m_licenseExpirationTimer = new DispatcherTimer();

        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;
        private IDatastoreProxy m_proxy;
        /// <summary>
        /// Filled by OnWorkspaceInitialized, either during Initialize or later when the workspace
        /// raises Initialized.
        /// </summary>
        private ILicensingService m_licensingService;
        /// <summary>
        /// Holds the last license read by UpdateExpirationInfo, or null when none could be read.
        /// The posted delegate reads this field when it runs, not when it is posted.
        /// </summary>
        private ITLicenseInfo m_license;

        /// <summary>
        /// UpdateExpirationInfo skips reading the license only when both this flag and
        /// m_isSMACheckDismiss are set. It is reset on log-off and whenever Refresh finds the grace
        /// period.
        /// </summary>
        private bool m_isLicenseCheckDismiss;
        /// <summary>
        /// Set by OnSMAExpirationButtonClose. Together with m_isLicenseCheckDismiss, it decides
        /// whether UpdateExpirationInfo reads the license at all.
        /// </summary>
        private bool m_isSMACheckDismiss;

        /// <summary>
        /// Sets defaults that Initialize may replace from the licensing configuration section;
        /// GracePeriod is not among the values replaced.
        /// </summary>
        public LicenseExpirationCtl()
        {
            InitializeComponent();

            GracePeriod = 7;
            LicenseExpirationThreshold = 14;
            SmaExpirationThreshold = 30;
            IgnoreSmaExpirationThreshold = 180;
            SmaFallbackOnLicense = true;
            ShowNotifications = true;
        }

        /// <summary>
        /// Detaches the three proxy handlers so the proxy no longer calls into this control.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
        }

        /// <summary>
        /// Hides the license banner first, then asks the user. Button1 opens the license page, and
        /// the checkbox stores that license notifications are not to be shown. The two results are
        /// handled independently, so one dialog can do both.
        /// </summary>
        private void OnButtonLicenseAboutToExpireClick(object sender, RoutedEventArgs e)
        {
            OnLicenseExpirationButtonClose(this, e);

            // The day count shown is the value Refresh last stored, for example 10 when 10.8 days
            // were left.
            EmoMessageBoxResult result = EmoMessageBox.Show(TLanguage.GetString(11022),
                string.Format(TLanguage.GetString(11025), NumberOfDaysBeforeLicenseExpiration),
                TLanguage.GetString(19),
                TLanguage.GetString(11032), null,
                TLanguage.GetString(11036),
                EmoMessageBoxImage.ImportantInformation, EmoMessageBoxInput.CheckboxOnly, null);
            if (result.Input == EmoMessageBoxInput.Button1)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableLicenseExpirationNotification();
            }
        }

        /// <summary>
        /// Same flow as the about-to-expire handler, but the message takes no day count and uses a
        /// different image.
        /// </summary>
        private void OnButtonLicenseExpiredClick(object sender, RoutedEventArgs e)
        {
            OnLicenseExpirationButtonClose(this, e);

            EmoMessageBoxResult result = EmoMessageBox.Show(TLanguage.GetString(11022),
                TLanguage.GetString(11026),
                TLanguage.GetString(19),
                TLanguage.GetString(11032), null,
                TLanguage.GetString(11036),
                EmoMessageBoxImage.Important, EmoMessageBoxInput.CheckboxOnly, null);
            if (result.Input == EmoMessageBoxInput.Button1)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableLicenseExpirationNotification();
            }
        }

        /// <summary>
        /// SMA counterpart of the license handlers: it dismisses through OnSMAExpirationButtonClose
        /// and stores the SMA option instead.
        /// </summary>
        private void OnButtonSMAAboutToExpireClick(object sender, RoutedEventArgs e)
        {
            OnSMAExpirationButtonClose(this, e);

            EmoMessageBoxResult result = EmoMessageBox.Show(TLanguage.GetString(11027),
                string.Format(TLanguage.GetString(11030), NumberOfDaysBeforeSMAExpiration),
                TLanguage.GetString(19),
                TLanguage.GetString(11032), null,
                TLanguage.GetString(11036),
                EmoMessageBoxImage.AssuranceWarningInformation, EmoMessageBoxInput.CheckboxOnly, null);
            if (result.Input == EmoMessageBoxInput.Button1)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableSMAExpirationNotification();
            }
        }

        private void OnButtonSMAExpiredClick(object sender, RoutedEventArgs e)
        {
            OnSMAExpirationButtonClose(this, e);

            EmoMessageBoxResult result = EmoMessageBox.Show(TLanguage.GetString(11027),
                string.Format(TLanguage.GetString(11031), NumberOfDaysBeforeSMAExpiration * -1), /* -1? Passed expiration date is negative, to make the past less miserable. The message makes it prettier... */
                TLanguage.GetString(19),
                TLanguage.GetString(11032), null,
                TLanguage.GetString(11036),
                EmoMessageBoxImage.AssuranceWarningInformation, EmoMessageBoxInput.CheckboxOnly, null);
            if (result.Input == EmoMessageBoxInput.Button1)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableSMAExpirationNotification();
            }
        }

        /// <summary>
        /// Sets the dismiss flag and clears both license states so the banner hides at once. The
        /// flag stops license reads only once the SMA flag is also set, and Refresh clears it again
        /// inside the grace period.
        /// </summary>
        private void OnLicenseExpirationButtonClose(object sender, RoutedEventArgs routedEventArgs)
        {
            m_isLicenseCheckDismiss = true;
            IsLicenseExpired = false;
            IsLicenseAboutToExpire = false;
        }

        /// <summary>
        /// Fires every minute between log-on and log-off, so the flags follow the clock even when
        /// no server event arrives.
        /// </summary>
        private void OnLicenseExpirationTimerTick(object sender, EventArgs e)
        {
            UpdateExpirationInfo();
        }

        /// <summary>
        /// Refreshes immediately instead of waiting a minute for the first tick.
        /// </summary>
        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            StartLicenseExpirationTimer();
            UpdateExpirationInfo();
        }

        /// <summary>
        /// Clears license dismissal so the next session can warn again. If the proxy no longer
        /// reports a log-on, no license is read and the posted delegate resets the license flags.
        /// </summary>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            m_isLicenseCheckDismiss = false;
            StopLicenseExpirationTimer();
            UpdateExpirationInfo();
        }

        /// <summary>
        /// Refreshes only when an update targets the system configuration with the License flag
        /// set. The break keeps a batch with several such updates from posting several refreshes.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            foreach (var update in e.Updates)
            {
                if (update.EntityGuid == Lantedor.Synergis.Common.Guids.SystemConfiguration && update.IsFlagSet(ValidFlags.License))
                {
                    UpdateExpirationInfo();
                    break;
                }
            }
        }

        private void OnSMAExpirationButtonClose(object sender, RoutedEventArgs routedEventArgs)
        {
            m_isSMACheckDismiss = true;
            IsSMAExpired = false;
            IsSMAAboutToExpire = false;
        }

        /// <summary>
        /// Called directly when the workspace is already initialized, and otherwise from its
        /// Initialized event. The event argument is not used, which is why the direct call passes
        /// null.
        /// </summary>
        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            m_licensingService = m_workspace.Services.Get<ILicensingService>();
        }

        /// <summary>
        /// Must run before the proxy raises the events this control should hear, because
        /// subscription happens last. If the licensing section is null, the constructor defaults
        /// stay in effect. Calling it twice would attach the tick handler and the proxy handlers
        /// twice.
        /// </summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            m_workspace = workspace;
            m_proxy = workspace.Proxy;

            m_licenseExpirationTimer.Interval = TimeSpan.FromMinutes(1);
            m_licenseExpirationTimer.Tick += OnLicenseExpirationTimerTick;

            LicensingSection licSection = Lantedor.Synergis.Configuration.ApplicationSettings.ConfigTool.Settings.Licensing;
            if (licSection is not null)
            {
                LicenseExpirationThreshold = licSection.LicenseExpirationThreshold;
                SmaExpirationThreshold = licSection.SmaExpirationThreshold;
                IgnoreSmaExpirationThreshold = licSection.IgnoreSmaExpirationThreshold;
                SmaFallbackOnLicense = licSection.SmaFallbackOnLicense;
                ShowNotifications = licSection.ShowNotifications;
            }
            if (!m_workspace.IsInitialized)
            {
                m_workspace.Initialized += OnWorkspaceInitialized;
            }
            else
            {
                OnWorkspaceInitialized(this, null);
            }
            SubscribeProxy();
        }

        /// <summary>
        /// Writes false to the license notification option of the UserInteraction extension, then
        /// calls UpdateDS when a proxy exists. Nothing happens if that extension is missing.
        /// </summary>
        private void DisableLicenseExpirationNotification()
        {
            IOptionsExtension ext = m_workspace.Options["UserInteraction"];
            if (ext is not null)
            {
                ext["ShowLicenseExpirationNotification"] = false;
                if (m_proxy is not null)
                {
                    m_proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// SMA counterpart of the method above; it writes ShowSMAExpirationNotification instead.
        /// </summary>
        private void DisableSMAExpirationNotification()
        {
            IOptionsExtension ext = m_workspace.Options["UserInteraction"];
            if (ext is not null)
            {
                ext["ShowSMAExpirationNotification"] = false;
                if (m_proxy is not null)
                {
                    m_proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// Runs the workspace's DisplayAbout command; it does nothing before Initialize has
        /// supplied a workspace.
        /// </summary>
        private void OpenLicensePage()
        {
            // The alternative would be to pass on an event to the parent container and let it
            // handle this, but the event really is UI-specific, since we do not know when,
            // how, or whether the license options are presented to the user.
            if (m_workspace is not null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DisplayAbout);
            }
        }

        /// <summary>
        /// Derives the license states from the finish date against UtcNow and must run on the
        /// dispatcher thread. With the defaults: 20 days left sets neither flag and keeps the old
        /// day count. 10.8 days left sets about-to-expire with a count of 10. 5.2 days left also
        /// sets IsGracePeriod and clears license dismissal. A past date sets both expired and grace
        /// period.
        /// </summary>
        private void Refresh(ITLicenseInfo license)
        {
            bool aboutToExpire = false;
            bool expired = false;
            int daysBeforeExpiration = NumberOfDaysBeforeLicenseExpiration;

            DateTime now = DateTime.UtcNow;
            DateTime expirationDate = license.dateFinish;

            TimeSpan timeBeforeAutoUpdate = expirationDate - now;
            // The comparison uses TotalDays, so a negative span after the finish date also counts
            // as grace period.
            IsGracePeriod = (timeBeforeAutoUpdate.TotalDays < GracePeriod);
            if (IsGracePeriod)
            {
                // Inside the grace period the license dismissal is forgotten, so a warning the
                // user closed can come back on the next refresh.
                m_isLicenseCheckDismiss = false;
            }

            if (now > expirationDate)
            {
                expired = true;
            }
            else if (timeBeforeAutoUpdate < TimeSpan.FromDays(LicenseExpirationThreshold))
            {
                aboutToExpire = true;
                // The cast truncates toward zero, so 0.9 days left becomes 0.
                daysBeforeExpiration = (int)timeBeforeAutoUpdate.TotalDays;
            }

            IsLicenseAboutToExpire = aboutToExpire;
            IsLicenseExpired = expired;
            NumberOfDaysBeforeLicenseExpiration = daysBeforeExpiration;
        }

        private void StartLicenseExpirationTimer()
        {
            m_licenseExpirationTimer.Start();
        }

        private void StopLicenseExpirationTimer()
        {
            m_licenseExpirationTimer.Stop();
        }

        private void SubscribeProxy()
        {
            if (m_proxy is not null)
            {
                m_proxy.LoggedOn += OnProxyLoggedOn;
                m_proxy.LoggedOff += OnProxyLoggedOff;
                m_proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_proxy is not null)
            {
                m_proxy.LoggedOn -= OnProxyLoggedOn;
                m_proxy.LoggedOff -= OnProxyLoggedOff;
                m_proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        private void UpdateExpirationInfo()
        {
            // So far, admin privilege required to access system license
            // Get system license also requires login
            m_license = null;
            // The license is read unless both warnings were dismissed. Reading also requires a
            // logged-on administrator and a loaded system configuration; otherwise m_license stays
            // null.
            if (!m_isLicenseCheckDismiss || !m_isSMACheckDismiss)
            {
                if (m_proxy.Login.IsLoggedOn
                    && m_proxy.IsAdministrator)
                {
                    IBOSystemConfiguration systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
                    if (systemConfiguration is not null)
                    {
                        m_license = systemConfiguration.License;
                    }
                }
            }

            // Posted with BeginInvoke so the dependency properties, which only the control's
            // dispatcher thread may set, are written there no matter which thread raised the
            // triggering event. The caller does not wait for it to run.
            Action action = delegate()
            {
                if (m_license is not null)
                {
                    Refresh(m_license);
                }
                else
                {
                    // When no license could be read, every license state is hidden, including the
                    // grace period, but the day count is left as it was.
                    IsGracePeriod = false;
                    IsLicenseAboutToExpire = false;
                    IsLicenseExpired = false;
                }
            };
            Dispatcher.BeginInvoke(action);
        }
    }
}
