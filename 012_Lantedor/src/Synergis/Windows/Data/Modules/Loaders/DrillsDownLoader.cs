/*
 * Registers each IDrillDown type of a module with the configuration service, once per entity type
 * its EntityDrillDownAttribute lists, and unregisters it by type. Load returns false with nothing
 * registered when the service can't be had, or when the attribute, inherited ones included, is
 * absent or its EntityTypes is null or empty. Unload returns false only when the service is
 * missing.
 */
using System;
using System.Reflection;
using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.DrillsDown;
using Lantedor.Synergis.Windows.Data.Interfaces;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Registers the drill-downs of a module, for the entity types their EntityDrillDown attribute names, with the configuration service.
    /// </summary>
    public sealed class DrillsDownLoader : TypeLoader
    {
        public DrillsDownLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(IDrillDown); }
        }

        protected override bool Load(Type type)
        {
            var service = GetService<IConfigurationService>();
            if (service == null)
            {
                return false;
            }
            var attribute = type.GetCustomAttribute<EntityDrillDownAttribute>(true);
            // EntityTypes is a collection that is tested for null before its Count is read, unlike
            // the array checks of the other attribute-driven loaders.
            if (attribute == null || attribute.EntityTypes == null || attribute.EntityTypes.Count == 0)
            {
                return false;
            }
            foreach (EntityType entityType in attribute.EntityTypes)
            {
                service.RegisterEntityDrillDown(entityType, type);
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
            service.UnregisterDrillDown(type);
            return true;
        }
    }
}
