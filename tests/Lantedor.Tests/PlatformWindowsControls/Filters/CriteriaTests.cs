/*
 * Checks how report filter criteria are read from XML and binary data, compared, copied and
 * summarized. The first test builds report XML by hand, with the custom-field part written by
 * CustomFieldCriteria.WriteXml. It reads that XML back through XmlSerializer into the nested
 * ReportFilter and checks each criteria. The binary custom-field format is tested on byte streams
 * that the Reader helper writes and rewinds. The other tests cover entity equality and copying,
 * date-time validity, how a custom-field date range turns into bounds, and how list summaries are
 * worded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Filters
{
    public class CriteriaTests
    {
        /// <summary>
        /// A report's filter as the reports declare it: one criteria per filter, saved as XML with the report's task.
        /// </summary>
        public class ReportFilter
        {
            /// <summary>
            /// XmlSerializer reads each public property from the child element of the same name, so
            /// these property names must match the element names in the saved XML.
            /// </summary>
            public EntityCriteria Entities { get; set; }
            public EventTypeCriteria Events { get; set; }
            public EnumCriteria<StringSearchMode> Modes { get; set; }
            public NumericCriteria Speed { get; set; }
            public StringCriteria Plate { get; set; }
            public CustomFieldCriteria CustomFields { get; set; }
        }

        [Fact]
        public void ReportFilterCriteria_AreReadBackFromTheXmlOfTheReportsTask()
        {
            Guid camera = Guid.NewGuid(), area = Guid.NewGuid(), field = Guid.NewGuid();
            var customFields = new CustomFieldCriteria();
            customFields.Values.Add(new ValueCriterion(new XmlCustomField.ColumnKeyPair(field, CustomFieldType.Int32) { Int32Value = 42 }));
            customFields.Values.Add(new DateTimeRangeCriterion(field) { IsAbsolute = false, Quanta = 3, TimeUnit = RelativeTimeUnit.Days });
            var customFieldsXml = new StringBuilder();
            // Fragment conformance lets WriteXml emit content without a single document root, so
            // its output can be pasted inside the CustomFields element below.
            using (XmlWriter writer = XmlWriter.Create(customFieldsXml, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
            {
                customFields.WriteXml(writer);
            }

            // This is the layout a saved task holds: entity lists as element text, event types as
            // integer Type and SubType attributes, enum values by name, and numbers as attribute
            // text.
            string xml =
                "<ReportFilter>" +
                "<Entities RequiresExpansion=\"true\"><ExcludedEntities>" + area + "</ExcludedEntities><IncludedEntities>" + camera + "</IncludedEntities></Entities>" +
                "<Events><Values Type=\"" + (int)EventType.LprHitDetected + "\" SubType=\"0\" /><Values Type=\"" + (int)EventType.CustomEvent + "\" SubType=\"7\" /></Events>" +
                "<Modes><Value>StartsWith</Value></Modes>" +
                "<Speed From=\"30\" To=\"80.5\" IsFromChecked=\"true\" IsToChecked=\"true\" />" +
                "<Plate Value=\"ABC 123\" />" +
                "<CustomFields>" + customFieldsXml + "</CustomFields>" +
                "</ReportFilter>";

            ReportFilter filter;
            using (var reader = new StringReader(xml))
            {
                filter = (ReportFilter)new XmlSerializer(typeof(ReportFilter)).Deserialize(reader);
            }

            Assert.True(new EntityCriteria { IncludedEntities = { camera }, ExcludedEntities = { area }, RequiresExpansion = true }.Equals(filter.Entities));
            // SubType 0 in the XML reads back equal to an EventTypeData built from the type alone,
            // while SubType 7 stays attached to the custom event.
            Assert.Equal(new[] { new EventTypeData(EventType.LprHitDetected), new EventTypeData(EventType.CustomEvent, 7) }, filter.Events.Values);
            Assert.Equal(StringSearchMode.StartsWith, filter.Modes.Value.Single());
            // Boxed values are compared, so the expected bounds are written as the doubles 30.0
            // and 80.5; the integer 30 would not match.
            Assert.Equal(new object[] { 30.0, 80.5, true, true }, new object[] { filter.Speed.From, filter.Speed.To, filter.Speed.IsFromChecked, filter.Speed.IsToChecked });
            Assert.Equal("ABC 123", filter.Plate.Value);
            var value = Assert.IsType<ValueCriterion>(filter.CustomFields.Values[0]);
            Assert.Equal(new object[] { field, CustomFieldType.Int32, 42 }, new object[] { value.CustomFieldGuid, value.Value.CustomFieldType, value.Value.Value });
            var range = Assert.IsType<DateTimeRangeCriterion>(filter.CustomFields.Values[1]);
            Assert.Equal(new object[] { field, false, 3, RelativeTimeUnit.Days }, new object[] { range.CustomFieldGuid, range.IsAbsolute, range.Quanta, range.TimeUnit });
            Assert.Equal(2, filter.CustomFields.FilterValues.Count());
        }

        [Fact]
        public void CustomFieldCriteriaData_ThatIsNotCriteriaOrOfAnotherVersion_ReadsAsNull_AndNullEntriesAreSkipped()
        {
            // A stream holding only the int 5, or the int -2 followed by one byte, is not a
            // readable list and gives null rather than an exception.
            Assert.Null(CustomFieldCriteraSerialization.Deserialize(Reader(w => w.Write(5))));
            Assert.Null(CustomFieldCriteraSerialization.Deserialize(Reader(w => { w.Write(-2); w.Write((byte)9); })));

            var text = new ValueCriterion(new XmlCustomField.ColumnKeyPair(Guid.NewGuid(), CustomFieldType.Text) { StringValue = "blue" });
            IList<ICustomFieldCriterion> read = CustomFieldCriteraSerialization.Deserialize(
                Reader(w => CustomFieldCriteraSerialization.Serialize(w, new List<ICustomFieldCriterion> { null, text, null })));

            // Null entries written around a real criterion are dropped on reading, so the
            // three-entry list comes back as the single text criterion.
            Assert.Equal("blue", ((ValueCriterion)read.Single()).Value.StringValue);
            // A null list still serializes to readable data, which comes back as an empty list
            // rather than null.
            Assert.Empty(CustomFieldCriteraSerialization.Deserialize(Reader(w => CustomFieldCriteraSerialization.Serialize(w, null))));
        }

        /// <summary>
        /// Runs the given writes against a fresh MemoryStream and returns a reader over the same
        /// bytes, flushed and rewound to the start. The writer is not disposed, because disposing
        /// it would also close the stream the reader needs.
        /// </summary>
        static BinaryReader Reader(Action<BinaryWriter> write)
        {
            var memory = new MemoryStream();
            var writer = new BinaryWriter(memory);
            write(writer);
            writer.Flush();
            memory.Position = 0;
            return new BinaryReader(memory);
        }

        [Fact]
        public void EntityCriteria_AreEqual_WhenTheyHoldTheSameEntitiesInAnyOrder_AndTheSameExpansion()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            var criteria = new EntityCriteria { IncludedEntities = { a, b } };

            // Entity order does not matter, so {a, b} equals {b, a}. A different
            // RequiresExpansion, a missing entity, an added exclusion or null each make Equals
            // false.
            Assert.True(criteria.Equals(new EntityCriteria { IncludedEntities = { b, a } }));
            Assert.False(criteria.Equals(new EntityCriteria { IncludedEntities = { a, b }, RequiresExpansion = true }));
            Assert.False(criteria.Equals(new EntityCriteria { IncludedEntities = { a } }));
            Assert.False(criteria.Equals(new EntityCriteria { IncludedEntities = { a, b }, ExcludedEntities = { b } }));
            Assert.False(criteria.Equals(null));
        }

        [Fact]
        public void EntityCriteria_Copy_DoesNotShareItsEntityListsWithTheOriginal()
        {
            Guid a = Guid.NewGuid();
            var original = new EntityCriteria { IncludedEntities = { a } };
            // The copy must get its own lists; otherwise the adds below would show up in the
            // original.
            var copy = new EntityCriteria(original);

            copy.IncludedEntities.Add(Guid.NewGuid());
            copy.ExcludedEntities.Add(a);

            Assert.Equal(new[] { a }, original.IncludedEntities);
            Assert.Empty(original.ExcludedEntities);
        }

        [Fact]
        public void DateTimeCriteria_AcceptsAnOpenEndedRange_AndReadsASpanShorterThanADayInHours()
        {
            // With the fourth argument false, a default end value does not make the criteria
            // invalid. A start later than the end, given through the two-argument constructor,
            // does.
            Assert.True(new DateTimeCriteria(new DateTime(2024, 5, 1), default(DateTime), true, false).IsValid());
            Assert.False(new DateTimeCriteria(new DateTime(2024, 5, 2), new DateTime(2024, 5, 1)).IsValid());

            var relative = new DateTimeCriteria();
            // A three-hour span is stored as Quanta 3 in Hours rather than as a fraction of a day.
            relative.InitializeFromFields(null, "Time", TimeSpan.FromHours(3), null);
            Assert.Equal(new object[] { 3, RelativeTimeUnit.Hours }, new object[] { relative.Quanta, relative.TimeUnit });
        }

        [Fact]
        public void DateTimeRangeCriterion_Range_FollowsItsRelativeOrAbsoluteBounds()
        {
            Guid field = Guid.NewGuid();
            DateTime from = new DateTime(2024, 5, 1, 8, 0, 0), to = new DateTime(2024, 5, 2, 8, 0, 0);

            // IsAbsolute is left unset here, so the range is relative: two hours back from now,
            // bounded below by greater-or-equal. The extra minute allowed below covers the time
            // between building the range and reading DateTime.Now.
            var relative = (CustomFieldRange<DateTime>)new DateTimeRangeCriterion(field) { Quanta = 2, TimeUnit = RelativeTimeUnit.Hours }.Range;
            Assert.InRange(DateTime.Now - relative.LowerBound, TimeSpan.FromHours(2), TimeSpan.FromHours(2).Add(TimeSpan.FromMinutes(1)));
            Assert.Equal(FieldRangeType.GreaterOrEqualThan, relative.LowerBoundOperator);

            var both = (CustomFieldRange<DateTime>)new DateTimeRangeCriterion(field) { IsAbsolute = true, IsFrom = true, IsTo = true, TimeFrom = from, TimeTo = to }.Range;
            Assert.Equal(new object[] { from, FieldRangeType.GreaterOrEqualThan, to, FieldRangeType.StrictlyLessThan }, new object[] { both.LowerBound, both.LowerBoundOperator, both.UpperBound, both.UpperBoundOperator });

            var toOnly = (CustomFieldRange<DateTime>)new DateTimeRangeCriterion(field) { IsAbsolute = true, IsFrom = false, IsTo = true, TimeTo = to }.Range;
            // With only the end checked, the single bound is carried in LowerBound with the
            // strictly-less-than operator, not in UpperBound.
            Assert.Equal(new object[] { to, FieldRangeType.StrictlyLessThan }, new object[] { toOnly.LowerBound, toOnly.LowerBoundOperator });

            var neither = (CustomFieldRange<DateTime>)new DateTimeRangeCriterion(field) { IsAbsolute = true, IsFrom = false, IsTo = false }.Range;
            Assert.Equal(FieldRangeType.Custom, neither.LowerBoundOperator);
        }

        [Fact]
        public void GenericListCriteria_Summary_NamesEachValueOnce_AndBreaksLongLists()
        {
            var criteria = new GenericListFilterCriteria<string>();
            Assert.Equal(0, criteria.GetSummary(null).Count);

            foreach (string value in new[] { "north", "south", "north" })
            {
                criteria.Value.Add(value);
            }
            Assert.Equal(new[] { "north, south" }, criteria.GetSummary(null).Values);

            var many = new GenericListFilterCriteria<string>();
            for (int i = 0; i < 12; i++)
            {
                many.AddItem("zone number " + i);
            }
            string[] lines = many.GetSummary(null).Values.ToArray();
            // The twelve names are 13 or 14 characters long; with two-character separators they
            // come to 180 characters, so the summary breaks into two lines, none longer than 102.
            Assert.Equal(2, lines.Length);
            Assert.All(lines, line => Assert.True(line.Length <= 100 + 2));
            // Appending a comma to the joined lines lets every name, the last included, be found
            // followed by a comma. This shows that no name is split across the line break or lost.
            Assert.All(Enumerable.Range(0, 12), i => Assert.Contains("zone number " + i + ",", string.Concat(lines) + ","));
        }
    }
}
