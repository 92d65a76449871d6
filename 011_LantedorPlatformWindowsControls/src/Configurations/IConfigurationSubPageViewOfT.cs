using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// The view of a presenter of type <typeparamref name="T"/>.
    /// </summary>
    public interface IConfigurationSubPageView<T> : IConfigurationSubPageView where T : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Gets the presenter of the view.
        /// </summary>
        new T Presenter { get; }

        /// <summary>
        /// Initializes the view with the workspace and its presenter.
        /// </summary>
        void Initialize(IWorkspace workspace, T presenter);
    }
}
