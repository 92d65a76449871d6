namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicenseSynergisPage.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseSynergisPage : OptionsLicensePage
    {
        public LicenseSynergisPage()
        {
            Presenter = new LicenseSynergisPagePresenter();
            InitializeComponent();
        }
    }
}
