namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicenseSecurityCenterPage.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseSecurityCenterPage : OptionsLicensePage
    {
        public LicenseSecurityCenterPage()
        {
            Presenter = new LicenseSecurityCenterPagePresenter();
            InitializeComponent();
        }
    }
}
