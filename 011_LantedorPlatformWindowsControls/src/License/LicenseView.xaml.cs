namespace Lantedor.Platform.Windows.Controls.License
{
    using System;
    using System.Reflection;
    using System.Windows;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    /// <summary>
    /// Interaction logic for LicenseView.xaml
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseView : ICompositeLicenceView, IDisposable
    {
        /// <summary>
        /// Flag that indicates that this object is disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Gets or sets the index of the selected tab.
        /// </summary>
        /// <value>The index of the selected.</value>
        public int SelectedIndex
        {
            get { return m_segmentControl.SelectedIndex; }
            set { m_segmentControl.SelectedIndex = value; }
        }

        /// <summary>
        /// The workspace
        /// </summary>
        public IWorkspace Workspace
        { get; private set; }

        /// <summary>
        /// The AutoVu License Info Page.
        /// </summary>
        public LicenseAutoVuPage LicenseAutoVuPage { get; } = new LicenseAutoVuPage();

        /// <summary>
        /// The Certificates Info Page.
        /// </summary>
        public LicenseCertificates LicenseCertificatesPage { get; } = new LicenseCertificates();

        /// <summary>
        /// The license mobile.
        /// </summary>
        public LicenseMobile LicenseMobilePage { get; } = new LicenseMobile();

        /// <summary>
        /// The license omnicast.
        /// </summary>
        public LicenseOmnicastPage LicenseOmnicastPage { get; } = new LicenseOmnicastPage();

        /// <summary>
        /// The license overview page.
        /// </summary>
        public LicenseOverviewPage LicenseOverviewPage { get; } = new LicenseOverviewPage();

        /// <summary>
        /// The license purchase order page.
        /// </summary>
        public LicensePurchaseOrderPage LicensePurchaseOrderPage { get; } = new LicensePurchaseOrderPage();

        /// <summary>
        /// The license Security Center page.
        /// </summary>
        public LicenseSecurityCenterPage LicenseSecurityCenterPage { get; } = new LicenseSecurityCenterPage();

        /// <summary>
        /// The license plan manager page.
        /// </summary>
        public LicensePlanManagerPage LicensePlanManagerPage { get; } = new LicensePlanManagerPage();

        /// <summary>
        /// The license Synergis page.
        /// </summary>
        public LicenseSynergisPage LicenseSynergisPage { get; } = new LicenseSynergisPage();

        /// <summary>
        /// The license mission control page.
        /// </summary>
        public LicenseMissionControlPage LicenseMissionControlPage { get; } = new LicenseMissionControlPage();

        /// <summary>
        /// The presenter
        /// </summary>
        public LicenseViewPresenter Presenter { get; } = new LicenseViewPresenter();

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseView"/> class.
        /// </summary>
        public LicenseView()
        {
            this.Presenter.InitializeView(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="LicenseView" />.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Marks this object as disposed.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this.m_disposed)
            {
                }

            this.m_disposed = true;
        }

        /// <summary>
        /// Called when the copy validation key button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonCopyValidationKey(object sender, RoutedEventArgs e)
        {
            this.Presenter.CopyValidationKey();
        }

        /// <summary>
        /// Called when the open license button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonOpenLicense(object sender, RoutedEventArgs e)
        {
            this.Presenter.OpenLicense();
        }

        /// <summary>
        /// Called when the paste license button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonPasteLicense(object sender, RoutedEventArgs e)
        {
            this.Presenter.PasteLicense();
        }

        /// <summary>
        /// Called when the save validation key button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonSaveValidationKey(object sender, RoutedEventArgs e)
        {
            this.Presenter.SaveValidationKey();
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            this.Workspace = workspace;
            this.LicenseAutoVuPage.Initialize(Workspace);
            this.LicenseOmnicastPage.Initialize(Workspace);
            this.LicenseOverviewPage.Initialize(Workspace);
            this.LicenseSecurityCenterPage.Initialize(Workspace);
            this.LicensePlanManagerPage.Initialize(Workspace);
            this.LicenseSynergisPage.Initialize(Workspace);
            this.LicenseMissionControlPage.Initialize(Workspace);
            this.LicenseMobilePage.Initialize(Workspace);
        }
    }
}
