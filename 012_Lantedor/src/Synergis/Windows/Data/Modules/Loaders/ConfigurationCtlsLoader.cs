/*
 * Registers each IConfigurationTabPage type of a module with the configuration service, once for
 * every entity type named by its ConfigurationPageAttribute, and unregisters it by type alone.
 * Load returns false and registers nothing when the service can't be had, or when the attribute is
 * absent or names no entity type. Unload needs only the service.
 */
using System;
using System.Reflection;
using Lantedor.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Registers the configuration controls of a module, for the entity types their ConfigurationPage attribute names, with the configuration service.
    /// </summary>
    public sealed class ConfigurationCtlsLoader : TypeLoader
    {
        public ConfigurationCtlsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(IConfigurationTabPage); }
        }

        protected override bool Load(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            // Passing true lets the attribute come from a base class of the control type.
            var attribute = type.GetCustomAttribute<ConfigurationPageAttribute>(true);
            if (attribute == null || attribute.SupportedEntityTypes.Length == 0)
            {
                return false;
            }
            // With two entity types listed, the same control type is registered twice, once for
            // each, while unregistering takes the type in a single call.
            foreach (EntityType entityType in attribute.SupportedEntityTypes)
            {
                service.RegisterConfigurationControl(entityType, type);
            }
            return true;
        }

        protected override bool Unload(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            service.UnregisterConfigurationControl(type);
            return true;
        }
    }
}
