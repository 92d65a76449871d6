namespace Lantedor.Platform.Windows.Controls.License
{
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LicensePurchaseOrder.xaml
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicensePurchaseOrderPage
    {
        /// <summary>
        /// Presenter dependency property
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
                DependencyProperty.Register("Presenter", typeof(LicensePurshaseOrderPagePresenter), typeof(LicensePurchaseOrderPage));

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensePurchaseOrderPage" /> class.
        /// </summary>
        public LicensePurchaseOrderPage()
        {
            Presenter = new LicensePurshaseOrderPagePresenter();

	        InitializeComponent();
        }

        /// <summary>Gets or sets the Presenter.</summary>
        /// <value>The Presenter.</value>
        public LicensePurshaseOrderPagePresenter Presenter
        {
            get
            {
                return (LicensePurshaseOrderPagePresenter)GetValue(PresenterProperty);
            }

            set
            {
                SetValue(PresenterProperty, value);
            }
        }
    }
}
