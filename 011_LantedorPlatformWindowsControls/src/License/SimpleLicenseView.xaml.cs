using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.License
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Interaction logic for SimpleLicenseView.xaml
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class SimpleLicenseView : UserControl, IDisposable
    {
        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty CamerasProperty = DependencyProperty.Register("Cameras", typeof(LicenseOption), typeof(SimpleLicenseView));

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty ConnectionsProperty = DependencyProperty.Register("Connections", typeof(LicenseOption), typeof(SimpleLicenseView));

        /// <summary>
        /// Disposed
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Gets or sets the cameras
        /// </summary>
        /// <value>The cameras.</value>
        public LicenseOption Cameras
        {
            get { return (LicenseOption)GetValue(CamerasProperty); }
            set { SetValue(CamerasProperty, value); }
        }

        /// <summary>
        /// Gets or sets the connections
        /// </summary>
        /// <value>The connections.</value>
        public LicenseOption Connections
        {
            get { return (LicenseOption)GetValue(ConnectionsProperty); }
            set { SetValue(ConnectionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the active workspace.
        /// </summary>
        /// <value>The active workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initialise the instance of the license view
        /// </summary>
        public SimpleLicenseView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Release all the resources of the LicenseView
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release all the resources of the LicenseView
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
        }

        /// <summary>
        /// Initialize the view
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            Workspace = workspace;

            m_overview.Initialize(Workspace);

            var systemConfiguration = Workspace.Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                var license = systemConfiguration.License;

                m_overview.Presenter.UpdateLicense(license);

                //
                // Clients
                //
                var clientUsage = systemConfiguration.GetLicenseItemUsage(LicenseItem.ClientCount);
                var clientMaxUsage = systemConfiguration.GetLicenseItemMaxUsage(LicenseItem.ClientCount);
                var connections = new LicenseOption(LicenseItem.ClientCount, TLanguage.GetString(492), license.iNumOfClient, ImageProvider.GetImageUriString(Images.SmallImage.Client), true);
                connections.Update(clientUsage, clientMaxUsage);
                Connections = connections;

                //
                // Cameras
                //
                var cameraUsage = systemConfiguration.GetLicenseItemUsage(LicenseItem.Cameras);
                var cameraMaxUsage = systemConfiguration.GetLicenseItemMaxUsage(LicenseItem.Cameras);
                var cameras = new LicenseOption(LicenseItem.Cameras, TLanguage.GetString(3280), license.iNumOfCameras, ImageProvider.GetImageUriString(Images.SmallImage.Camera), true);
                cameras.Update(cameraUsage, cameraMaxUsage);
                Cameras = cameras;
            }
        }
    }
}
