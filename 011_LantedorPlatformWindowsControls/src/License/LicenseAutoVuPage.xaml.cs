namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicenseAutoVuPage.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseAutoVuPage : OptionsLicensePage
    {
        public LicenseAutoVuPage()
        {
            Presenter = new LicenseAutoVuPagePresenter();
            InitializeComponent();
        }
    }
}
