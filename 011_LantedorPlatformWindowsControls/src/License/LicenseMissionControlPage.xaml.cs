/*
 * Options license page that creates its own presenter before InitializeComponent, so the presenter
 * is already set when the markup loads.
 */
namespace Lantedor.Platform.Windows.Controls.License
{
	/// <summary>
	/// Interaction logic for LicenseMissionControlPage.xaml
	/// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public partial class LicenseMissionControlPage : OptionsLicensePage
	{
		public LicenseMissionControlPage()
		{
            PreInitializeComponent();
			this.InitializeComponent();
		}

        private void PreInitializeComponent()
        {
            Presenter = new LicenseMissionControlPagePresenter();
        }
	}
}
