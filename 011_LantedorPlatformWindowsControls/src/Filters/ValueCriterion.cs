using System;
using System.IO;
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

        /// <summary>
        /// Writes a value criterion: the custom field, its type, then the value held in the member of that type.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="criterion">The criterion to write.</param>
        public static void Serialize(BinaryWriter stream, ValueCriterion criterion)
        {
            XmlCustomField.ColumnKeyPair pair = criterion.Value ?? new XmlCustomField.ColumnKeyPair();
            stream.Write(pair.CustomFieldGuid.ToByteArray());
            stream.Write((UInt16)pair.CustomFieldType);
            switch (pair.CustomFieldType)
            {
                case CustomFieldType.Int32: stream.Write(pair.Int32Value); break;
                case CustomFieldType.Decimal: stream.Write(pair.DoubleValue); break;
                case CustomFieldType.DateTime:
                case CustomFieldType.Time: stream.Write(pair.DateTimeValue.ToBinary()); break;
                case CustomFieldType.Bool: stream.Write(pair.BoolValue); break;
                case CustomFieldType.Entity: stream.Write(pair.GuidValue.ToByteArray()); break;
                case CustomFieldType.Image: stream.Write(pair.ImageValue.ToByteArray()); break;
                default: stream.Write(pair.StringValue ?? string.Empty); break;
            }
        }

        /// <summary>
        /// Reads a value criterion written by <see cref="Serialize"/>.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static ValueCriterion Deserialize(BinaryReader stream)
        {
            var pair = new XmlCustomField.ColumnKeyPair(new Guid(stream.ReadBytes(16)), (CustomFieldType)stream.ReadUInt16());
            switch (pair.CustomFieldType)
            {
                case CustomFieldType.Int32: pair.Int32Value = stream.ReadInt32(); break;
                case CustomFieldType.Decimal: pair.DoubleValue = stream.ReadDouble(); break;
                case CustomFieldType.DateTime:
                case CustomFieldType.Time: pair.DateTimeValue = DateTime.FromBinary(stream.ReadInt64()); break;
                case CustomFieldType.Bool: pair.BoolValue = stream.ReadBoolean(); break;
                case CustomFieldType.Entity: pair.GuidValue = new Guid(stream.ReadBytes(16)); break;
                case CustomFieldType.Image: pair.ImageValue = new Guid(stream.ReadBytes(16)); break;
                default: pair.StringValue = stream.ReadString(); break;
            }

            return new ValueCriterion(pair);
        }

        #endregion Methods
    }
}
