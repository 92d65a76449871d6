/*
 * Drives an overlay grid that shows the logon server, an idle-logoff warning countdown and an
 * offline panel for one monitor. Initialize stores the workspace and monitor, hooks the proxy's
 * logon and entity events, and binds the grid to the monitor's context. Dispose unhooks those
 * events and stops the timer. A one-second DispatcherTimer runs while the warning grid is visible
 * and counts IdleWarningCountdown down to zero. Hiding the grid resets the count to a value that
 * UpdateUserInformation derives from the current user's auto log-off duration.
 */
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for MonitorWindowOverlay.xaml
    /// </summary>
    public partial class MonitorWindowOverlay : Grid, IDisposable
    {
        /// <summary>
        /// This is the value IdleWarningCountdown returns to when the warning grid hides, and
        /// UpdateUserInformation sets it to 10 or 60. Until the user is read, the property keeps
        /// its registered default of 15.
        /// </summary>
        private int m_warningCountdownValue = 60;
        private readonly DispatcherTimer m_idleTimer;

        public int IdleTime
        {
            get { return (int)GetValue(s_idleTimeProperty); }
            set { SetValue(s_idleTimeProperty, value); }
        }

        public int IdleWarningCountdown
        {
            get { return (int)GetValue(s_idleWarningCountdownProperty); }
            set { SetValue(s_idleWarningCountdownProperty, value); }
        }

        public RelativeTimeUnit TimeUnit
        {
            get { return (RelativeTimeUnit)GetValue(s_timeUnitProperty); }
            set { SetValue(s_timeUnitProperty, value); }
        }

        private IMonitor Monitor { get; set; }
        private IDatastoreProxy Proxy { get; set; }
        private IWorkspace Workspace { get; set; }

        private static readonly DependencyProperty s_idleWarningCountdownProperty =
           DependencyProperty.Register("IdleWarningCountdown", typeof(int), typeof(MonitorWindowOverlay), new PropertyMetadata(15));

        private static readonly DependencyProperty s_idleTimeProperty =
            DependencyProperty.Register("IdleTime", typeof(int), typeof(MonitorWindowOverlay));

        private static readonly DependencyProperty s_timeUnitProperty =
            DependencyProperty.Register("TimeUnit", typeof(RelativeTimeUnit), typeof(MonitorWindowOverlay));

        public MonitorWindowOverlay()
        {
            InitializeComponent();

            m_idleTimer = new DispatcherTimer();
            // Ticks once per second, so the countdown is in seconds. The timer is started only
            // when the warning grid becomes visible.
            m_idleTimer.Interval = new TimeSpan(0, 0, 1);
            m_idleTimer.Tick += OnIdleTimerTick;
        }

        public void Dispose()
        {
            UnsubscribeProxy();
            m_idleTimer.Stop();
            m_idleTimer.Tick -= OnIdleTimerTick;
        }

        /// <summary>
        /// Insure that the button keeps its focus through mouse clicks
        /// </summary>
        private void OnButtonLostFocus(object sender, EventArgs e)
        {
            var button = sender as Button;

            if (button != null && button.IsFocused == false)
            {
                // Focus is requested through the dispatcher at Input priority instead of
                // immediately, so it runs after the current focus change has finished.
                Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => ((Button)sender).Focus()));
            }
        }
		
        private void OnHyperlinkCancelClick(object sender, RoutedEventArgs e)
        {
            // Workspace must already have been set by Initialize. If no directory service is
            // found, nothing happens; otherwise the user is logged off before the login screen is
            // shown.
            var directoryService = Workspace.Services.Get<IDirectoryService>();
            if (directoryService != null)
            {
                directoryService.LogOff();
                directoryService.ShowLogIn();
            }
        }

        private void OnIdleTimerTick(object sender, EventArgs e)
        {
            IdleWarningCountdown--;
            // Stops once the count reaches zero. Starting from 10, the tenth tick leaves 0 and
            // stops the timer.
            if (IdleWarningCountdown <= 0)
            {
                m_idleTimer.Stop();
            }
        }

        private void OnOfflineGridVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)

        {
            var element = sender as UIElement;
            {
                if (element != null && element.Visibility == Visibility.Visible)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => m_btnOfflineCancel.Focus()));
                }
            }
        }

        private void OnProxyEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            if (Proxy != null)
            {
                foreach (var data in e.Updates)
                {
                    // An update counts if it is the current user itself. For a UserMember entity,
                    // it also counts if its guid is among the parents returned by GetAllParents.
                    var isValid = (data.EntityGuid == Proxy.CurrentUserGuid);
                    if (!isValid && data.EntityType == EntityType.UserMember)
                    {
                        var boUser = Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);
                        if (boUser != null)
                        {
                            var parents = new System.Collections.Generic.List<Guid>();
                            boUser.GetAllParents(ref parents, true);
                            if (parents.Contains(data.EntityGuid))
                            {
                                isValid = true;
                            }
                        }
                    }
                    if (isValid)
                    {
                        var boUser = Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);
                        // Refreshes only when the user's auto log-off duration differs from the
                        // one built from the current IdleTime and TimeUnit. Other changes
                        // therefore do not reset the countdown.
                        if (boUser != null && boUser.AutoLogOffDuration != RelativeTimeUnitHelper.CreateTimespan(IdleTime, TimeUnit))
                        {
                            UpdateUserInformation();
                        }
                    }
                }
            }
        }

        private void OnProxyLoggedOff(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
        {
            m_lblServer.Content = null;
            m_lblServer.Visibility = Visibility.Collapsed;
        }

        private void OnProxyLoggedOn(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs e)
        {
            UpdateUserInformation();
        }

        private void OnProxyLogonStatus(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LogonStatusEventArgs e)
        {
            // Appends the server name to the text of string 680 from TLanguage.
            m_lblServer.Content = TLanguage.GetString(680) + e.Server;
            m_lblServer.Visibility = Visibility.Visible;
        }

        private void OnWarningGridVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as UIElement;
            if (element != null && element.Visibility == Visibility.Visible)
            {
                m_idleTimer.Start();
            }
            else
            {
                // Restores the starting value, so the next warning counts from the full amount
                // again.
                m_idleTimer.Stop();
                IdleWarningCountdown = m_warningCountdownValue;
            }
        }

        public void Initialize(IWorkspace workspace, IMonitor monitor)
        {
            Workspace = workspace;
            Monitor = monitor;
            // Without a workspace, no proxy is stored or subscribed and proxy events never reach
            // this overlay. Monitor is dereferenced unconditionally below and must not be null.
            if (Workspace != null)
            {
                Proxy = workspace.Proxy;
                SubscribeProxy();
            }

            DataContext = Monitor.Context;
        }

        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn += OnProxyLoggedOn;
                Proxy.LoggedOff += OnProxyLoggedOff;
                Proxy.LogonStatus += OnProxyLogonStatus;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn -= OnProxyLoggedOn;
                Proxy.LoggedOff -= OnProxyLoggedOff;
                Proxy.LogonStatus -= OnProxyLogonStatus;
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        private void UpdateUserInformation()
        {
            // Proxy is always set here, because this method is reached only from proxy handlers,
            // which are attached only after Proxy is assigned.
            var boUser = Proxy.EntityManager.GetEntity<IBOUser>(Proxy.CurrentUserGuid);
            if (boUser != null)
            {       
                int duration;
                RelativeTimeUnit unit;
                RelativeTimeUnitHelper.SplitTimespan(boUser.AutoLogOffDuration, out duration, out unit);
                TimeUnit = unit;
                IdleTime = duration;
                // A log-off duration of one minute or less gives a 10-second warning; any longer
                // duration gives 60 seconds.
                if (boUser.AutoLogOffDuration <= TimeSpan.FromMinutes(1))
                {
                    m_warningCountdownValue = 10;
                }
                else
                {
                    m_warningCountdownValue = 60;
                }
                // Written immediately, so the displayed count changes now rather than only on the
                // next hide.
                IdleWarningCountdown = m_warningCountdownValue;
            }
        }
    }
}
