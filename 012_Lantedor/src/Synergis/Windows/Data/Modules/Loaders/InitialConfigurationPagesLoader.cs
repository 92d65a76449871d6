/*
 * Hands each wizard page instance that InstanceLoader makes to the initial configuration service,
 * and takes it back on unload. The service is looked up through the workspace on every call.
 */
using Lantedor.Workspace;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the pages that a module adds to the initial configuration wizard into the initial configuration service.
    /// </summary>
    public sealed class InitialConfigurationPagesLoader : InstanceLoader<IInitialConfigurationWizardPage>
    {
        public InitialConfigurationPagesLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        protected override bool Load(IInitialConfigurationWizardPage instance)
        {
            var service = Workspace?.Services?.Get<IInitialConfigurationService>();
            // A page whose IsAvailable is false counts as not loaded, so InstanceLoader keeps no
            // instance of it and builds a new one on a later Load.
            if (service == null || !instance.IsAvailable)
            {
                return false;
            }
            service.RegisterWizardPage(instance);
            return true;
        }

        protected override bool Unload(IInitialConfigurationWizardPage instance)
        {
            var service = Workspace?.Services?.Get<IInitialConfigurationService>();
            if (service == null)
            {
                return false;
            }
            service.UnregisterWizardPage(instance);
            return true;
        }
    }
}
