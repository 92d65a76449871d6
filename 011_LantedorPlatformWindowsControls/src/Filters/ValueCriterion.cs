using System;
using System.Xml.Serialization;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// A "known" value criterion for a custom field.
    /// </summary>
    [XmlRoot]
    public class ValueCriterion : CustomFieldCriterionBase
    {
        #region Public Properties

        /// <summary>
        /// Gets the type of criterion.
        /// </summary>
        [XmlIgnore]
        public override CriterionType CriterionType
        {
            get { return CriterionType.Value; }
        }

        /// <summary>
        /// Gets or sets the Guid of the custom field
        /// </summary>
        [XmlAttribute]
        public override Guid CustomFieldGuid
        {
            get
            {
                if (Value != null)
                {
                    return Value.CustomFieldGuid;
                }

                return Guid.Empty;
            }
            set
            {
                if (Value != null)
                {
                    Value.CustomFieldGuid = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value key pair.
        /// </summary>
        [XmlElement]
        public XmlCustomField.ColumnKeyPair Value { get; set; }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ValueCriterion()
        {
            Value = null;
        }

        /// <summary>
        /// Constructor taking a key pair value as parameter.
        /// </summary>
        /// <param name="keypairValue">The key pair of specific field type.</param>
        public ValueCriterion(XmlCustomField.ColumnKeyPair keypairValue)
        {
            Value = keypairValue;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Gets the summary of the citerion (e.g.: field = value)
        /// </summary>
        /// <returns>A string containing the summary of the criterion.</returns>
        public override string GetSummary(IDatastoreProxy proxy)
        {
            ICustomField customField = CustomFieldHelper.GetCustomField(proxy, CustomFieldGuid);
            if (customField != null && Value != null)
            {
                string valueString = CustomFieldHelper.ConvertValueToString(proxy, Value.Value, customField.ValueType);
                if (!string.IsNullOrEmpty(valueString))
                {
                    return string.Format("{0} = {1}", customField.FieldName, valueString);
                }
            }

            return null;
        }

        /// <summary>
        /// Sets a value for the current criterion.
        /// </summary>
        /// <param name="newValue">The new criterion.</param>
        public override ICustomFieldCriterion SetValue(ICustomFieldCriterion newValue)
        {
            return SetValue(newValue as ValueCriterion);
        }

        /// <summary>
        /// Converts the current criterion to a custom field range object.
        /// </summary>
        /// <returns>A CustomFieldRange object.</returns>
        public override ICustomFieldRange ToCustomFieldRange()
        {
            if (Value != null)
            {
                return Value.ToCustomFieldRange();
            }

            return null;
        }


        /// <summary>
        /// Sets the value of the current criterion.
        /// </summary>
        /// <param name="newValue">The new criterion.</param>
        /// <returns>The value criterion.</returns>
        protected virtual ValueCriterion SetValue(ValueCriterion newValue)
        {
            if (newValue != null)
            {
                Value = newValue.Value;
            }

            return this;
        }

        #endregion Methods
    }
}
