/*
 * User control that shows a license overview through a LicenseOverviewPagePresenter held in a
 * dependency property. The constructor creates that presenter before InitializeComponent, so the
 * markup loads with it already set. Initialize stores the workspace and passes it on to the
 * presenter.
 */
using System.Windows;
using System.Windows.Controls;


namespace Lantedor.Platform.Windows.Controls.License
{
/// <summary>
	/// Interaction logic for SimpleLicenseOverviewPage.xaml
	/// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public partial class SimpleLicenseOverviewPage : UserControl
    {
        public LicenseOverviewPagePresenter Presenter
        {
            get { return (LicenseOverviewPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Registered with a null default, which the constructor replaces immediately.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
        DependencyProperty.Register("Presenter", typeof(LicenseOverviewPagePresenter), typeof(SimpleLicenseOverviewPage), new PropertyMetadata(null));

        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

		public SimpleLicenseOverviewPage()
		{
            Presenter = new LicenseOverviewPagePresenter();
            this.InitializeComponent();
		}
        /// <summary>
        /// Passes the workspace to whichever presenter is held when it is called, which may be one
        /// assigned through the Presenter property after construction.
        /// </summary>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
            Presenter.Initialize(Workspace);
        }
	}
}
