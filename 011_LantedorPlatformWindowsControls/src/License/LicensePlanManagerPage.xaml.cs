namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicensePlanManagerPage.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicensePlanManagerPage : OptionsLicensePage
    {
        public LicensePlanManagerPage()
        {
            Presenter = new LicensePlanManagerPagePresenter();
            InitializeComponent();
        }
    }
}
