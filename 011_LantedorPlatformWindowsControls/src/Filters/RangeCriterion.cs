using System;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// A range criterion class for a custom field.
    /// </summary>
    public abstract class RangeCriterion : CustomFieldCriterionBase
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the custom field GUID.
        /// </summary>
        [XmlAttribute]
        public override Guid CustomFieldGuid { get; set; }

        /// <summary>
        /// Gets the type of criterion.
        /// </summary>
        [XmlIgnore]
        public override CriterionType CriterionType
        {
            get { return CriterionType.Range; }
        }

        /// <summary>
        /// Gets the data type.
        /// </summary>
        [XmlIgnore]
        public abstract CustomFieldType DataType { get; }

        /// <summary>
        /// Gets the range.
        /// </summary>
        [XmlIgnore]
        public abstract ICustomFieldRange Range { get; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Gets the summary of the citerion (e.g.: field = value)
        /// </summary>
        /// <returns>A string containing the summary of the criterion.</returns>
        public override string GetSummary(IDatastoreProxy proxy)
        {
            return null;
        }

        /// <summary>
        /// Sets a value for the current criterion.
        /// </summary>
        /// <param name="newValue">The new criterion.</param>
        public override ICustomFieldCriterion SetValue(ICustomFieldCriterion newValue)
        {
            return SetValue(newValue as RangeCriterion);
        }

        /// <summary>
        /// Converts the current criterion to a custom field range object.
        /// </summary>
        /// <returns>A CustomFieldRange object.</returns>
        public override ICustomFieldRange ToCustomFieldRange()
        {
            return Range;
        }

        /// <summary>
        /// Sets the value of the current criterion.
        /// </summary>
        /// <param name="newValue">The new criterion.</param>
        /// <returns>The range criterion.</returns>
        protected abstract RangeCriterion SetValue(RangeCriterion newValue);

        #endregion Public Methods
    }
}
