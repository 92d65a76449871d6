using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Windows.Controls.Wizards;

using Lantedor.Sentinel.Resources;
using Lantedor.Workspace.Services;

namespace Lantedor.Synergis.Windows.Data
{
  /// <summary>
  /// Registers the pages of the initial configuration wizard.
  /// </summary>
  public interface IInitialConfigurationService : IService, Lantedor.Workspace.IWorkspaceExtension
  {
    /// <summary>
    /// Registers the wizard page.
    /// </summary>
    /// <param name="page">The page.</param>
    void RegisterWizardPage(IInitialConfigurationWizardPage page);

    /// <summary>
    /// Unregisters the wizard page.
    /// </summary>
    /// <param name="page">The page.</param>
    void UnregisterWizardPage(IInitialConfigurationWizardPage page);
  }
}
