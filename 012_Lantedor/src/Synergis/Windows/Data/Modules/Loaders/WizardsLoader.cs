/*
 * Registers each plug-in class that implements IWizardStateMachine as the creation wizard of the
 * entity type its EntityWizard attribute names, through the workspace's configuration service, and
 * unregisters it on unload. TypeLoader calls Load or Unload per type and ANDs the results, so one
 * failing type makes the whole batch report false.
 */
using System;
using System.Reflection;
using Lantedor.Workspace;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Synergis.Windows.Data.Wizards;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Registers the entity creation wizards of a module, for the entity type their EntityWizard attribute names, with the configuration service.
    /// </summary>
    public sealed class WizardsLoader : TypeLoader
    {
        public WizardsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(IWizardStateMachine); }
        }

        protected override bool Load(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            // Inherited attributes count, so a subclass of a marked wizard registers for the same
            // entity type; an unmarked type fails.
            var attribute = type.GetCustomAttribute<EntityWizardAttribute>(true);
            if (attribute == null)
            {
                return false;
            }
            service.RegisterEntityWizard(attribute.EntityType, type);
            return true;
        }

        protected override bool Unload(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            // Unregistering needs only the type, not the attribute.
            service.UnregisterWizard(type);
            return true;
        }
    }
}
