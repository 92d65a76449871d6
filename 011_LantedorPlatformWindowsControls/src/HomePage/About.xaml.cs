using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls.About;
using Lantedor.Windows.Data.Application;
using Lantedor.Platform.Windows.Controls.License;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    public partial class About : UserControl, IDisposable
    {
        public ApplicationData Data
        {
            get { return (ApplicationData)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ApplicationData), typeof(About));
        
        public bool DisplayLicenseUnavailableInformations
        {
            get { return (bool)GetValue(DisplayLicenseUnavailableInformationsProperty); }
            set { SetValue(DisplayLicenseUnavailableInformationsProperty, value); }
        }
        public static readonly DependencyProperty DisplayLicenseUnavailableInformationsProperty =
            DependencyProperty.Register("DisplayLicenseUnavailableInformations", typeof(bool), typeof(About), new UIPropertyMetadata(true));

        public bool IsSendFeedbackAvailable
        {
            get { return (bool)GetValue(IsSendFeedbackAvailableProperty); }
            set { SetValue(IsSendFeedbackAvailableProperty, value); }
        }
        /// <summary>
        /// The registered default is false. The constructor turns it on, and OnFeedbackClick
        /// switches it off only while a feedback dialog is open.
        /// </summary>
        public static readonly DependencyProperty IsSendFeedbackAvailableProperty =
            DependencyProperty.Register("IsSendFeedbackAvailable", typeof(bool), typeof(About));

        /// <summary>
        /// Null unless a proxy exists and is logged on. The as-cast also yields null if the entity
        /// manager's configuration is not an IBOSystemConfiguration, and callers treat null as not
        /// ready yet.
        /// </summary>
        public IBOSystemConfiguration SystemConfiguration
        {
            get
            {
                if (Proxy != null && Proxy.Login.IsLoggedOn)
                {
                    return (Proxy.EntityManager.SystemConfiguration as IBOSystemConfiguration);
                }

                return null;
            }
        }

        /// <summary>
        /// Null until Initialize sets Workspace, so SubscribeProxy and UnsubscribeProxy do nothing
        /// before then.
        /// </summary>
        private IDatastoreProxy Proxy
        {
            get
            {
                if (Workspace == null)
                {
                    return null;
                }

                return Workspace.Proxy;
            }
        }
        private IWorkspace Workspace { get; set; }

        
        public About()
        {
            InitializeComponent();
            IsSendFeedbackAvailable = true;
            IsVisibleChanged += OnVisibilityChanged;
            // Replaces the registered default of true with the feature manager's answer for the
            // given identifier.
            DisplayLicenseUnavailableInformations = FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "8501AB32-4592-4170-9E93-465C90955DF8" });
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the proxy event handlers added in SubscribeProxy are released here.
                UnsubscribeProxy();
            }
        }

        private void OnInstalledComponentsClick(object sender, RoutedEventArgs e)
        {
            // Holding left Ctrl, left Shift and left Alt while clicking toggles the StarWars
            // container instead of opening the components dialog.
            if (Keyboard.IsKeyDown(Key.LeftCtrl)
                && Keyboard.IsKeyDown(Key.LeftShift)
                && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (m_starwarsContainer.IsVisible)
                {
                    m_starwarsContainer.Visibility = Visibility.Collapsed;
                    m_starwarsContainer.Child = null;
                    // Dropping the instance means the next toggle builds a new StarWars.
                    m_starwars = null;
                    return;
                }

                if (m_starwars == null)
                {
                    m_starwars = new StarWars();
                }

                m_starwarsContainer.Child = m_starwars;
                m_starwarsContainer.Visibility = Visibility.Visible;
                return;
            }

            // Modal dialog; the using block disposes it once ShowDialog returns.
            using (var dlg = new InstalledComponentsDlg())
            {
                dlg.Data = Data;
                dlg.Owner = Window.GetWindow(this);
                dlg.ShowDialog();
            }
        }

        private void OnCopyrightClick(object sender, RoutedEventArgs e)
        {
            using (var dlg = new CopyrightsDialog())
            {
                dlg.Owner = Window.GetWindow(this);
                dlg.ShowDialog();
            }
        }

        private void OnFeedbackClick(object sender, RoutedEventArgs e)
        {
            // The dialog is modeless, so the flag blocks a second feedback window until the Closed
            // handler sets it back.
            IsSendFeedbackAvailable = false;
            SendFeedbackDlg dlg = new SendFeedbackDlg();
            dlg.Initialize(Workspace, Data);
            dlg.Closed += OnFeedbackDialogClosed;
            dlg.Show();
        }

        private void OnFeedbackDialogClosed(object sender, EventArgs e)
        {
            IsSendFeedbackAvailable = true;
        }

        private void OnContactUsClick(object sender, RoutedEventArgs e)
        {
            // A new popup is made on each click and anchored on the clicked element. StaysOpen
            // false lets it close on a click outside it.
            var popup = new Popup();
            popup.Child = new ContactControl(Workspace);
            popup.PlacementTarget = sender as UIElement;
            popup.StaysOpen = false;
            popup.AllowsTransparency = true;
            popup.IsOpen = true;
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Updates are ignored until LateInitialize has filled the presenter.
            if (m_initialized == false)
            {
                return;
            }

            if (SystemConfiguration == null)
            {
                return;
            }

            foreach (var updateData in e.Updates)
            {
                if (updateData.EntityGuid == Lantedor.Synergis.Common.Guids.SystemConfiguration)
                {
                    // A full configuration change reloads the license and its usage, restores the
                    // selected index afterwards and stops scanning. A usage-only change refreshes
                    // usage and keeps looping over the later updates.
                    if (updateData.IsFlagSet(ValidFlags.Configuration))
                    {
                        int selectedIndex = m_licenseView.SelectedIndex;
                        m_licenseView.Presenter.UpdateLicense(SystemConfiguration.License);
                        m_licenseView.Presenter.UpdateLicenseUsage(SystemConfiguration);
                        m_licenseView.SelectedIndex = selectedIndex;
                        return;
                    }
                    else if (updateData.IsFlagSet(ValidFlags.ConfigurationUsageMonitorData))
                    {
                        m_licenseView.Presenter.UpdateLicenseUsage(SystemConfiguration);
                    }
                }
            }
        }

        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            // With the flag cleared, invalidations are ignored and the next visibility change runs
            // LateInitialize again.
            m_initialized = false;
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_initialized)
            {
                return;
            }

            // Only becoming visible triggers loading; hiding does nothing.
            if (IsVisible)
            {
                LateInitialize();
            }
        }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace, ApplicationData data)
        {
            // The check runs on the cast result, so a workspace that does not also implement the
            // IWorkspace imported here fails it just as null would.
            Guard.ArgumentNotNull(workspace as IWorkspace, "workspace");
            Guard.ArgumentNotNull(data, "data");

            Workspace = (IWorkspace)workspace;
            Data = data;
            m_licenseView.Initialize(Workspace);
            m_helpBtn.Initialize(workspace, WorkspaceCommands.Help);
            m_btnChangePassword.Initialize(workspace, WorkspaceCommands.ChangePassword);
            SubscribeProxy();
        }

        private void LateInitialize()
        {
            // Not logged on yet: m_initialized stays false, so the next time the control becomes
            // visible the load is retried.
            if (SystemConfiguration == null)
            {
                return;
            }

            m_licenseView.Presenter.Initialize(SystemConfiguration.License);
            m_licenseView.Presenter.UpdateLicenseUsage(SystemConfiguration);
            m_initialized = true;
        }

        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                // These handlers are removed again by UnsubscribeProxy when Dispose(true) runs.
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                Proxy.LoggedOff += OnProxyLoggedOff;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                Proxy.LoggedOff -= OnProxyLoggedOff;
            }
        }

        private bool m_initialized;

        private StarWars m_starwars;
    }
}
