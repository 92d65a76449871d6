/*
 * Registers each ICopyConfigProvider type of a module with the configuration service, once for
 * every entity type its CopyConfigProviderAttribute lists, and unregisters it by type alone. Load
 * returns false and registers nothing when the service can't be had, or when the attribute is
 * missing or lists no entity type. The attribute lookup also searches base classes.
 */
using System;
using System.Reflection;
using Lantedor.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.CopyConfig;
using Lantedor.Synergis.Windows.Data.CopyConfig.Providers;
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Registers the copy-configuration providers of a module, for the entity types their CopyConfigProvider attribute names, with the configuration service.
    /// </summary>
    public sealed class CopyConfigProvidersLoader : TypeLoader
    {
        public CopyConfigProvidersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(ICopyConfigProvider); }
        }

        protected override bool Load(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            var attribute = type.GetCustomAttribute<CopyConfigProviderAttribute>(true);
            if (attribute == null || attribute.EntityTypes.Length == 0)
            {
                return false;
            }
            // With three entity types listed, for example, the same provider type is registered
            // three times, while UnregisterCopyConfigProvider takes only the type.
            foreach (EntityType entityType in attribute.EntityTypes)
            {
                service.RegisterCopyConfigProvider(entityType, type);
            }
            return true;
        }

        /// <summary>
        /// Unload reads no attribute, so it depends only on the service being available.
        /// </summary>
        protected override bool Unload(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            service.UnregisterCopyConfigProvider(type);
            return true;
        }
    }
}
