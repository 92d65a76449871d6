// Stand-in for the reporting framework (the framework assembly is not here): the filters of a report: the properties the
// filter controls set (see ReportFilterAttribute). A report opened on an entity sets its default filter to it.
using System;
using System.Linq;
using System.Reflection;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting
{
    public abstract class ReportFilterBase
    {
        /// <summary>
        /// Sets the filter marked DefaultFilter (an entity filter) to an entity; false when there is none to set.
        /// </summary>
        public virtual bool SetDefaultFilter(object value)
        {
            PropertyInfo property = GetType().GetProperties().FirstOrDefault(p => p.IsDefined(typeof(DefaultFilterAttribute), true));
            if (property == null || !(value is Guid guid) || guid == Guid.Empty || property.PropertyType != typeof(EntityCriteria))
            {
                return false;
            }
            var criteria = (EntityCriteria)property.GetValue(this) ?? new EntityCriteria();
            if (!criteria.IncludedEntities.Contains(guid))
            {
                criteria.IncludedEntities.Add(guid);
            }
            property.SetValue(this, criteria);
            return true;
        }
    }
}
