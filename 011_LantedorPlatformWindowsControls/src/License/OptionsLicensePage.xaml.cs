using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Options license page
    /// </summary>
    public class OptionsLicensePage : UserControl
    {
        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(OptionsLicensePagePresenter), typeof(OptionsLicensePage), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the presenter
        /// </summary>
        public OptionsLicensePagePresenter Presenter
        {
            get
            {
                return (OptionsLicensePagePresenter) GetValue(PresenterProperty);
            }

            set
            {
                SetValue(PresenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the active workspace.
        /// </summary>
        /// <value>The active workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }
    }
}
