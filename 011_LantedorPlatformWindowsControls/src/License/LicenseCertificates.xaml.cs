using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Interaction logic for LicenseCertificates.xaml
    /// </summary>
    public partial class LicenseCertificates : UserControl
    {
        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(LicenseCertificatesPresenter), typeof(LicenseCertificates), new PropertyMetadata(null));

        /// <summary>
        /// The presenter
        /// </summary>
        public LicenseCertificatesPresenter Presenter
        {
            get { return (LicenseCertificatesPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseCertificates"/> class.
        /// </summary>
        public LicenseCertificates()
        {
            // Initialization
            Presenter = new LicenseCertificatesPresenter();

            InitializeComponent();
        }
    }
}
