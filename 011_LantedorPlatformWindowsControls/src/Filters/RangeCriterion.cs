using System;
using System.IO;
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

        /// <summary>
        /// Writes a range criterion: the custom field, the data type that picks the criterion class, then its bounds.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="criterion">The criterion to write.</param>
        public static void Serialize(BinaryWriter stream, RangeCriterion criterion)
        {
            stream.Write(criterion.CustomFieldGuid.ToByteArray());
            stream.Write((UInt16)criterion.DataType);
            var dateTimeCriterion = criterion as DateTimeRangeCriterion;
            if (dateTimeCriterion != null)
            {
                stream.Write(dateTimeCriterion.IsAbsolute);
                stream.Write(dateTimeCriterion.IsFrom);
                stream.Write(dateTimeCriterion.IsFromTimeSet);
                stream.Write(dateTimeCriterion.IsTo);
                stream.Write(dateTimeCriterion.IsToTimeSet);
                stream.Write(dateTimeCriterion.Quanta);
                stream.Write((int)dateTimeCriterion.TimeUnit);
                stream.Write(dateTimeCriterion.TimeFrom.ToBinary());
                stream.Write(dateTimeCriterion.TimeTo.ToBinary());
            }
        }

        /// <summary>
        /// Reads a range criterion written by <see cref="Serialize"/>; null for a data type that has no range criterion.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static RangeCriterion Deserialize(BinaryReader stream)
        {
            var customFieldGuid = new Guid(stream.ReadBytes(16));
            var dataType = (CustomFieldType)stream.ReadUInt16();
            if (dataType != CustomFieldType.Time)
            {
                return null;
            }

            return new DateTimeRangeCriterion
            {
                CustomFieldGuid = customFieldGuid,
                IsAbsolute = stream.ReadBoolean(),
                IsFrom = stream.ReadBoolean(),
                IsFromTimeSet = stream.ReadBoolean(),
                IsTo = stream.ReadBoolean(),
                IsToTimeSet = stream.ReadBoolean(),
                Quanta = stream.ReadInt32(),
                TimeUnit = (RelativeTimeUnit)stream.ReadInt32(),
                TimeFrom = DateTime.FromBinary(stream.ReadInt64()),
                TimeTo = DateTime.FromBinary(stream.ReadInt64())
            };
        }

        #endregion Public Methods
    }
}
