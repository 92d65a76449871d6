using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Configuration;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

using Lantedor.Synergis.Configuration.Sections;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using ApplicationSettings = Lantedor.Synergis.Configuration.ApplicationSettings;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for SubscriptionExpirationCtl.xaml
    /// </summary>
    public partial class SubscriptionExpirationCtl : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// DependenyProperty
        /// </summary>
        public static readonly DependencyProperty IsSubscriptionAboutToExpireProperty = DependencyProperty.Register("IsSubscriptionAboutToExpire", typeof(bool), typeof(SubscriptionExpirationCtl));

        /// <summary>
        /// DependenyProperty
        /// </summary>
        public static readonly DependencyProperty IsSubscriptionExpiredProperty = DependencyProperty.Register("IsSubscriptionExpired", typeof(bool), typeof(SubscriptionExpirationCtl));

        /// <summary>
        /// DependenyProperty
        /// </summary>
        public static readonly DependencyProperty NumberOfDaysBeforeSubscriptionExpirationProperty = DependencyProperty.Register("NumberOfDaysBeforeSubscriptionExpiration", typeof(int), typeof(SubscriptionExpirationCtl));

        /// <summary>
        /// DependenyProperty
        /// </summary>
        public static readonly DependencyProperty ShowNotificationsProperty = DependencyProperty.Register("ShowNotifications", typeof(bool), typeof(SubscriptionExpirationCtl), new PropertyMetadata(true));

        /// <summary>
        /// Proxy.
        /// </summary>
        private IDatastoreProxy m_proxy;

        /// <summary>
        /// Workspace
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// License info.
        /// </summary>
        private ITLicenseInfo m_license;

        /// <summary>
        /// Has the system looged that the dismiss button has been hit
        /// </summary>
        private bool m_isSubscriptionCheckDismiss;

        /// <summary>
        /// The timer
        /// </summary>
        private readonly DispatcherTimer m_subscriptionExpirationTimer = new DispatcherTimer();

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [is subscription about to expire].
        /// </summary>
        public bool IsSubscriptionAboutToExpire
        {
            get
            {
                return (bool)GetValue(IsSubscriptionAboutToExpireProperty);
            }

            set
            {
                SetValue(IsSubscriptionAboutToExpireProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is subscription expired].
        /// </summary>
        public bool IsSubscriptionExpired
        {
            get
            {
                return (bool)GetValue(IsSubscriptionExpiredProperty);
            }

            set
            {
                SetValue(IsSubscriptionExpiredProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number days before subscription expiration.
        /// </summary>
        public int NumberOfDaysBeforeSubscriptionExpiration
        {
            get
            {
                return (int)GetValue(NumberOfDaysBeforeSubscriptionExpirationProperty);
            }

            set
            {
                SetValue(NumberOfDaysBeforeSubscriptionExpirationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the subscription expiration threshold.
        /// </summary>
        public int SubscriptionExpirationThreshold { get; private set; }

        /// <summary>
        /// Gets whether or not the notifications are shown
        /// </summary>
        public bool ShowNotifications
        {
            get
            {
                return (bool)GetValue(ShowNotificationsProperty);
            }
            private set
            {
                SetValue(ShowNotificationsProperty, value);
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Initialize Me.
        /// </summary>
        public SubscriptionExpirationCtl()
        {
            InitializeComponent();

            SubscriptionExpirationThreshold = 30;
            ShowNotifications = true;
        }

        #region IDisposable Members
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
        }
        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Opens the about window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonSubscriptionAboutToExpireClick(object sender, RoutedEventArgs e)
        {
            OpenLicensePage();
        }

        /// <summary>
        /// Opens the about window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonSubscriptionExpiredClick(object sender, RoutedEventArgs e)
        {
            OpenLicensePage();
        }

        /// <summary>
        /// Updates the info when the timer ticks.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSubscriptionExpirationTimerTick(object sender, EventArgs e)
        {
            UpdateExpirationInfo();
        }

        /// <summary>
        /// Called when the proxy logged off
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            m_isSubscriptionCheckDismiss = false;
            IsSubscriptionExpired = false;
            IsSubscriptionAboutToExpire = false;

            StopSubscriptionExpirationTimer();

            UpdateExpirationInfo();
        }

        /// <summary>
        /// Called when the proxy logged on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            StartOrStopSubscriptionExpirationTimer();

            UpdateExpirationInfo();
        }

        /// <summary>
        /// Called when the workspace is initialized.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            m_proxy = workspace.Proxy;


            m_subscriptionExpirationTimer.Interval = TimeSpan.FromMinutes(1);
            m_subscriptionExpirationTimer.Tick += OnSubscriptionExpirationTimerTick;

            LicensingSection licensing = ApplicationSettings.ConfigTool.Settings.Licensing;
            if (licensing != null)
            {
                ShowNotifications = licensing.ShowNotifications;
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
        /// Opens the license page.
        /// </summary>
        private void OpenLicensePage()
        {
    
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DisplayAbout);
            }
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        private void Refresh(string additionalInformation)
        {
            if (m_isSubscriptionCheckDismiss)
            {
                return;
            }

            bool isSubscriptionAboutToExpire = false;
            bool isSubscriptionExpired = false;

            int deltaInDay = NumberOfDaysBeforeSubscriptionExpiration;
            DateTime utcNow = DateTime.Now;

            if (!String.IsNullOrWhiteSpace(additionalInformation))
            {
                XmlSubscriptionInformation subscription = XmlSubscriptionInformation.Deserialize(additionalInformation);

                if (subscription != null && subscription.IsSubscriptionValid())
                {
                    // This is a valid subscription.  We need to check if it will expire.
                    DateTime expirationDate = new DateTime(subscription.GetExpirationDate().Ticks, DateTimeKind.Local);

                    deltaInDay = (expirationDate - utcNow).Days;

                    // Check if it has expired already.
                    if (deltaInDay <= 0 && expirationDate < utcNow)
                    {
                        isSubscriptionExpired = true;
                    }
                    else if (deltaInDay < SubscriptionExpirationThreshold)
                    {
                        isSubscriptionAboutToExpire = true;
                    }
                }
            }

            IsSubscriptionAboutToExpire = isSubscriptionAboutToExpire;
            IsSubscriptionExpired = isSubscriptionExpired;
            NumberOfDaysBeforeSubscriptionExpiration = deltaInDay;
        }

        /// <summary>
        /// Starts the subscription expiration timer.
        /// </summary>
        private void StartSubscriptionExpirationTimer()
        {
            m_subscriptionExpirationTimer.Start();
        }

        /// <summary>
        /// Starts or stops the timer.
        /// </summary>
        private void StartOrStopSubscriptionExpirationTimer()
        {
            if (m_proxy != null && m_proxy.IsAdministrator)
            {
                StartSubscriptionExpirationTimer();
            }
        }

        /// <summary>
        /// Stops the subscription expiration timer.
        /// </summary>
        private void StopSubscriptionExpirationTimer()
        {
            m_subscriptionExpirationTimer.Stop();
        }

        /// <summary>
        /// Subscribes the proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            if (m_proxy != null)
            {
                m_proxy.LoggedOn += OnProxyLoggedOn;
                m_proxy.LoggedOff += OnProxyLoggedOff;
            }
        }

        /// <summary>
        /// Unsubscribes the proxy.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (m_proxy != null)
            {
                m_proxy.LoggedOn -= OnProxyLoggedOn;
                m_proxy.LoggedOff -= OnProxyLoggedOff;
            }
        }

        /// <summary>
        /// Updates the expiration info.
        /// </summary>
        private void UpdateExpirationInfo()
        {
            if (!m_isSubscriptionCheckDismiss && m_proxy.Login.IsLoggedOn && m_proxy.IsAdministrator)
            {
                IBOSystemConfiguration system = m_proxy.EntityManager.SystemConfiguration;
                if (system != null)
                {
                    m_license = system.License;
                    if (m_license != null)
                    {
                        Refresh(m_license.AdditionalInformation);
                    }
                }
            }
        }

        #endregion
    }
}
