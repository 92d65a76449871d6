using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// The view of a <see cref="ConfigurationSubPagePresenter"/>.
    /// </summary>
    public interface IConfigurationSubPageView
    {
        /// <summary>
        /// Gets the presenter of the view.
        /// </summary>
        ConfigurationSubPagePresenter Presenter { get; }

        /// <summary>
        /// Initializes the view with the workspace and its presenter.
        /// </summary>
        void Initialize(IWorkspace workspace, ConfigurationSubPagePresenter presenter);
    }
}
