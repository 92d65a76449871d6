using System;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// A criterion on the value of one custom field.
    /// </summary>
    public interface ICustomFieldCriterion
    {
        /// <summary>
        /// Gets the kind of criterion, which decides its class when it is read back.
        /// </summary>
        CriterionType CriterionType { get; }

        /// <summary>
        /// Gets or sets the guid of the custom field.
        /// </summary>
        Guid CustomFieldGuid { get; set; }

        /// <summary>
        /// Gets the summary of the criterion (e.g.: field = value).
        /// </summary>
        string GetSummary(IDatastoreProxy proxy);

        /// <summary>
        /// Sets the value of this criterion from another one.
        /// </summary>
        ICustomFieldCriterion SetValue(ICustomFieldCriterion newValue);

        /// <summary>
        /// Converts the criterion to the range that the query filters on.
        /// </summary>
        ICustomFieldRange ToCustomFieldRange();
    }
}
