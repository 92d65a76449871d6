/*
 * Registers each ISubConfigurationTabPage type of a module with the configuration service,
 * together with the entity types its ConfigurationPageAttribute names, and unregisters it by type.
 * Load returns false without registering when the service is missing, or when the attribute,
 * inherited or not, is absent or names no entity type. Unload fails only when the service is
 * missing.
 */
using System;
using System.Reflection;
using Lantedor.Workspace;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Registers the configuration sub-pages of a module, for the entity types their ConfigurationPage attribute names, with the configuration service.
    /// </summary>
    public sealed class ConfigurationSubPagesLoader : TypeLoader
    {
        public ConfigurationSubPagesLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(ISubConfigurationTabPage); }
        }

        protected override bool Load(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            var attribute = type.GetCustomAttribute<ConfigurationPageAttribute>(true);
            if (attribute == null || attribute.SupportedEntityTypes.Length == 0)
            {
                return false;
            }
            // Unlike the tab-page loader, all entity types go to the service in one call, passed
            // as the attribute's array.
            service.RegisterConfigurationSubPage(type, attribute.SupportedEntityTypes);
            return true;
        }

        protected override bool Unload(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            service.UnregisterConfigurationSubPage(type);
            return true;
        }
    }
}
