namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicenseOmnicastPage.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseOmnicastPage : OptionsLicensePage
    {
        public LicenseOmnicastPage()
        {
            Presenter = new LicenseOmnicastPagePresenter();
            InitializeComponent();
        }
    }
}
