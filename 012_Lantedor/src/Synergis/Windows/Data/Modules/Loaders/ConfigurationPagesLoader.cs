/*
 * Registers and unregisters each IConfigurationPage type of a module with the configuration
 * service, by type alone, with no attribute needed. Both steps return false and change nothing
 * when the service can't be had; otherwise they return true.
 */
using System;
using System.Reflection;
using Lantedor.Workspace;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Registers the configuration pages (tasks) of a module with the configuration service.
    /// </summary>
    public sealed class ConfigurationPagesLoader : TypeLoader
    {
        public ConfigurationPagesLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(IConfigurationPage); }
        }

        protected override bool Load(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            // Nothing here checks whether the page type is already registered, so how a repeated
            // registration is handled rests with the service.
            service.RegisterConfigurationPage(type);
            return true;
        }

        protected override bool Unload(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            service.UnregisterConfigurationPage(type);
            return true;
        }
    }
}
