using System;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Utils;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// A range criterion class for a datetime between custom field.
    /// </summary>
    [XmlRoot]
    public class DateTimeRangeCriterion : RangeCriterion
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the custom field GUID.
        /// </summary>
        [XmlAttribute]
        public override Guid CustomFieldGuid { get; set; }

        /// <summary>
        /// Gets the data type of the criterion.
        /// </summary>
        [XmlIgnore]
        public override CustomFieldType DataType
        {
            get { return CustomFieldType.Time; }
        }

        /// <summary>
        /// Gets or sets if for datetime type of field, the time is relative to the present or not.
        /// </summary>
        [XmlAttribute]
        public bool IsAbsolute { get; set; }

        /// <summary>
        /// Gets or sets the need to use the lower bounding.
        /// </summary>
        [XmlAttribute]
        public bool IsFrom { get; set; }

        /// <summary>
        /// Gets or sets if we are setting the time for lower bound too.
        /// </summary>
        [XmlAttribute]
        public bool IsFromTimeSet { get; set; }

        /// <summary>
        /// Gets or sets the need to use the upper bounding.
        /// </summary>
        [XmlAttribute]
        public bool IsTo { get; set; }

        /// <summary>
        /// Gets or sets if we are setting the time for the upper bound too.
        /// </summary>
        [XmlAttribute]
        public bool IsToTimeSet { get; set; }

        /// <summary>
        /// Gets or sets the quanta for a relative time range.
        /// </summary>
        [XmlAttribute]
        public int Quanta { get; set; }

        /// <summary>
        /// Gets the range.
        /// </summary>
        [XmlIgnore]
        public override ICustomFieldRange Range
        {
            get
            {
                var range = new CustomFieldRange<DateTime>(CustomFieldGuid, CustomFieldType.Time);

                if (!IsAbsolute)
                {
                    range.LowerBound = TimeHelper.Substract(DateTime.Now, TimeUnit, Quanta);
                    range.LowerBoundOperator = FieldRangeType.GreaterOrEqualThan;
                }
                else
                {   
                    if (IsFrom)
                    {
                        range.LowerBound = TimeFrom;
                        range.LowerBoundOperator = FieldRangeType.GreaterOrEqualThan;

                        if (IsTo)
                        {
                            range.UpperBound = TimeTo;
                            range.UpperBoundOperator = FieldRangeType.StrictlyLessThan;   
                        }
                    }
                    else if (IsTo)
                    {
                        range.LowerBound = TimeTo;
                        range.LowerBoundOperator = FieldRangeType.StrictlyLessThan;
                    }
                    else
                    {
                        range.LowerBound = DateTime.Now;
                        range.LowerBoundOperator = FieldRangeType.Custom;
                    }   
                }

                return range;
            }
        }

        /// <summary>
        /// Gets or sets the lower bound time.
        /// </summary>
        [XmlAttribute]
        public DateTime TimeFrom { get; set; }

        /// <summary>
        /// Gets or sets the upper bound time.
        /// </summary>
        [XmlAttribute]
        public DateTime TimeTo { get; set; }

        /// <summary>
        /// Gets or sets the time unit for a relative time range.
        /// </summary>
        [XmlAttribute]
        public RelativeTimeUnit TimeUnit { get; set; }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// The default constructor.
        /// </summary>
        public DateTimeRangeCriterion()
        {
        }

        /// <summary>
        /// Constructor taking a Guid as parameter.
        /// </summary>
        /// <param name="customFieldGuid">The guid of the datetime custom field.</param>
        public DateTimeRangeCriterion(Guid customFieldGuid)
        {
            CustomFieldGuid = customFieldGuid;
            ResetToDefault();
        }

        #endregion Constructor


        #region Methods

        /// <summary>
        /// Sets the value of the current criterion.
        /// </summary>
        /// <param name="newValue">The new criterion.</param>
        /// <returns>The range criterion.</returns>
        protected override RangeCriterion SetValue(RangeCriterion newValue)
        {
            return SetValue(newValue as DateTimeRangeCriterion);
        }
        #endregion Methods

        private void ResetToDefault()
        {
            IsAbsolute = false;
            Quanta = 1;
            TimeUnit = RelativeTimeUnit.Hours;
            IsFrom = true;
            IsTo = true;
            TimeTo = DateTime.UtcNow;
            TimeFrom = TimeTo.Subtract(new TimeSpan(1, 0, 0));
        }

        private DateTimeRangeCriterion SetValue(DateTimeRangeCriterion newValue)
        {
            if (newValue != null)
            {
                IsAbsolute = newValue.IsAbsolute;
                Quanta = newValue.Quanta;
                TimeUnit = newValue.TimeUnit;
                IsFrom = newValue.IsFrom;
                IsTo = newValue.IsTo;
                IsFromTimeSet = newValue.IsFromTimeSet;
                IsToTimeSet = newValue.IsToTimeSet;
                TimeFrom = newValue.TimeFrom;
                TimeTo = newValue.TimeTo;
            }

            return this;
        }
    }
}
