/*
 * Leaves every member of ICustomFieldCriterion abstract, so a derived criterion must supply its
 * kind, field guid, summary, value copy and range conversion; it adds no state or behavior of its
 * own.
 */
using System;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Base class of the custom field criteria.
    /// </summary>
    public abstract class CustomFieldCriterionBase : ICustomFieldCriterion
    {
        public abstract CriterionType CriterionType { get; }

        public abstract Guid CustomFieldGuid { get; set; }

        public abstract string GetSummary(IDatastoreProxy proxy);

        public abstract ICustomFieldCriterion SetValue(ICustomFieldCriterion newValue);

        public abstract ICustomFieldRange ToCustomFieldRange();
    }
}
