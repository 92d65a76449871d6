namespace Lantedor.Platform.Windows.Controls.License
{
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    /// <summary>
    /// Interaction logic for LicenseOverviewPage.xaml.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseOverviewPage
    {
        /// <summary>A property to store the presenter.</summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(LicenseOverviewPagePresenter), typeof(LicenseOverviewPage));

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOverviewPage"/> class.
        /// </summary>
        public LicenseOverviewPage()
        {
            Presenter = new LicenseOverviewPagePresenter();

            InitializeComponent();
        }

        /// <summary>Gets or sets the Presenter.</summary>
        /// <value>The Presenter.</value>
        public LicenseOverviewPagePresenter Presenter
        {
            get
            {
                return (LicenseOverviewPagePresenter) GetValue(PresenterProperty);
            }

            set
            {
                SetValue(PresenterProperty, value);
            }
        }

        /// <summary>Gets the workspace.</summary>
        /// <value>The workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>Initializes the specified workspace.</summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            Presenter.Initialize(Workspace);
        }
    }
}
