namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicenseMobile.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseMobile : OptionsLicensePage
    {
        public LicenseMobile()
        {
            Presenter = new LicenseMobilePresenter();
            InitializeComponent();
        }
    }
}
