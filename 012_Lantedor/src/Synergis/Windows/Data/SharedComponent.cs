using Lantedor.Synergis.Configuration.ApplicationSettings;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// The settings shared by the components that the workspace's pages and windows share.
    /// </summary>
    public static class SharedComponent
    {
        /// <summary>
        /// Gets whether a page's view is moved between windows without walking its visual tree (see TreeWalkHacking),
        /// as the configuration's Presentation.AllowFastLayoutSwitching says.
        /// </summary>
        public static bool AllowFastLayoutSwitching => (ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase)?.Presentation?.AllowFastLayoutSwitching ?? false;
    }
}
