using Lantedor.Platform.Interfaces.Home;
using Lantedor.Synergis.Common.Enumerations;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// SubTaskButton class
    /// </summary>
    public partial class SubTaskButton
    {
        /// <summary>
        /// SubTask dependency property
        /// </summary>
        public static readonly DependencyProperty SubTaskProperty =
            DependencyProperty.Register("SubTask", typeof(IHomeSubItem), typeof(SubTaskButton),
            new PropertyMetadata());

        /// <summary>
        /// The technology to which button belongs.
        /// </summary>
        public static readonly DependencyProperty TechnologyProperty =
             DependencyProperty.Register("Technology", typeof(TechnologyType), typeof(SubTaskButton));

        /// <summary>
        /// Creates a new instance of <see cref="SubTaskButton"/>.
        /// </summary>
        public SubTaskButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Home task property.
        /// </summary>
        public IHomeSubItem SubTask
        {
            get => (IHomeSubItem)GetValue(SubTaskProperty);
            set => SetValue(SubTaskProperty, value);
        }

        /// <summary>
        /// The technology to which button belongs.
        /// </summary>
        public TechnologyType Technology
        {
            get { return (TechnologyType)GetValue(TechnologyProperty); }
            set { SetValue(TechnologyProperty, value); }
        }
    }
}
