// Stand-in for the framework (the framework assembly is not here): helpers about entities: the tooltip of an entity in maintenance.
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public static class EntityHelper
    {
        /// <summary>
        /// The entity's name, with the end of its maintenance when it is in maintenance.
        /// </summary>
        public static string GetEntityMaintenanceTooltip(this IBOEntity entity, string name, IWorkspace workspace)
        {
            if (entity is IEntityLifeCycle lifeCycle && lifeCycle.IsInMaintenance)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} ({1:g})", name, lifeCycle.MaintenanceEndTime.ToLocalTime());
            }
            return name;
        }

        /// <summary>
        /// Tells that the entity is in maintenance, until when and why.
        /// </summary>
        public static string GetEntityMaintenanceEndTime(IWorkspace workspace, IBOEntity entity)
        {
            string text = entity.MaintenanceEndTime.HasValue
                ? string.Format(CultureInfo.CurrentCulture, "{0} {1:g}", Lantedor.Sentinel.Resources.TLanguage.GetString(13880), entity.MaintenanceEndTime.Value.ToLocalTime())
                : Lantedor.Sentinel.Resources.TLanguage.GetString(13880);
            return string.IsNullOrEmpty(entity.MaintenanceReason) ? text : text + " - " + entity.MaintenanceReason;
        }
    }
}
