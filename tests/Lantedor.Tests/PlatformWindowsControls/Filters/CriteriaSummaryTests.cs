/*
 * Checks the text summaries that report filter criteria build by looking up names in a directory.
 * LogOn creates an in-process directory with a logged-on user, any entities the test passes, and a
 * system configuration that defines one custom event and one custom field. Each test fills one
 * kind of criteria and compares the values from GetSummary, a single joined string, with the
 * expected text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Filters
{
    /// <summary>
    /// The summaries that the report filters show of their criteria, read from the directory.
    /// </summary>
    public class CriteriaSummaryTests
    {
        /// <summary>
        /// Guid of the Int32 custom field named Speed, used both by the directory setup and by the
        /// custom field test.
        /// </summary>
        static readonly Guid Speed = Guid.NewGuid();

        static IDatastoreProxy LogOn(params XElement[] entities)
        {
            var root = new XElement("directory", new XAttribute("user", "admin"), new XAttribute("password", "secret"),
                new XElement("entity", new XAttribute("type", EntityType.User), new XAttribute("guid", Guid.NewGuid()), new XAttribute("name", "admin")),
                new XElement("entity", new XAttribute("type", EntityType.SystemConfiguration), new XAttribute("guid", Guids.SystemConfiguration), new XAttribute("name", "System"),
                    new XElement("customEvent", new XAttribute("eventID", -3), new XAttribute("eventName", "Forced gate")),
                    new XElement("customField", new XAttribute("guid", Speed), new XAttribute("fieldName", "Speed"), new XAttribute("valueType", "Int32"), new XAttribute("entityType", "Camera"))),
                entities);
            var client = new DirectoryClient(new InProcessDirectory(new XDocument(root)));
            client.LogOn("admin", "secret");
            return client.Proxy;
        }

        /// <summary>
        /// Camera entity element with the given Guid and name, for the extra entities passed to
        /// LogOn.
        /// </summary>
        static XElement Camera(Guid guid, string name)
        {
            return new XElement("entity", new XAttribute("type", EntityType.Camera), new XAttribute("guid", guid), new XAttribute("name", name));
        }

        [Fact]
        public void EntityCriteria_Summary_NamesTheFirstEntitiesSorted_AndEndsWithDotsWhenThereAreMore()
        {
            List<Guid> cameras = Enumerable.Range(0, 7).Select(i => Guid.NewGuid()).ToList();
            string[] names = { "Gate", "Dock", "Hall", "Bay", "Yard", "Roof", "Lane" };
            // Each Guid is named by its index: Gate, Dock, Hall, Bay, Yard, Roof, Lane.
            IDatastoreProxy proxy = LogOn(cameras.Select((guid, i) => Camera(guid, names[i])).ToArray());

            var criteria = new EntityCriteria();
            criteria.IncludedEntities.AddRange(cameras);
            // Only the first five included cameras are named, and their names are sorted: Gate,
            // Dock, Hall, Bay, Yard become Bay, Dock, Gate, Hall, Yard. Roof and Lane sort before
            // Yard but are still left to the trailing dots.
            Assert.Equal(new[] { "Bay, Dock, Gate, Hall, Yard, ..." }, criteria.GetSummary(proxy).Values);

            var five = new EntityCriteria();
            five.IncludedEntities.AddRange(cameras.Take(5));
            // With exactly five entities no dots are added.
            Assert.Equal(new[] { "Bay, Dock, Gate, Hall, Yard" }, five.GetSummary(proxy).Values);
        }

        [Fact]
        public void EventTypeCriteria_Summary_NamesCustomEventsFromTheSystemConfiguration()
        {
            IDatastoreProxy proxy = LogOn();
            // Event -3 is the custom event in the system configuration; the second entry is a
            // built-in event type.
            var criteria = new EventTypeCriteria(new List<EventTypeData> { new EventTypeData(-3), new EventTypeData(EventType.LprHitDetected) });

            // The custom event shows its configured name and the built-in one shows its enum name
            // in brackets, joined by a comma.
            Assert.Equal(new[] { "Forced gate, [LprHitDetected]" }, criteria.GetSummary(proxy).Values);
        }

        [Fact]
        public void CustomFieldCriteria_Summary_NamesEachFieldWithItsValue()
        {
            IDatastoreProxy proxy = LogOn();
            var criteria = new CustomFieldCriteria();
            criteria.Values.Add(new ValueCriterion(new XmlCustomField.ColumnKeyPair(Speed, CustomFieldType.Int32) { Int32Value = 42 }));

            // The field's name is found in the system configuration by its Guid, followed by its
            // Int32 value.
            Assert.Equal(new[] { "Speed = 42" }, criteria.GetSummary(proxy).Values);
        }
    }
}
