/*
 * Checks EventMetadataManager, a shared singleton that is given a proxy by Initialize. When the
 * client logs on, it loads event colours and custom events from the system configuration, and it
 * writes changes back there. Initialize must run before LogOn, because nothing loads until the
 * logon. The test counts Updated and records Modified to tell the single load from a later save.
 */
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.XmlBusinessObjects.SystemConfig;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Events;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsData
{
    public class EventMetadataTests
    {
        [Fact]
        public void ColoursAndCustomEventsComeFromTheServerOnLogOnAndGoBackWhenChanged()
        {
            var serverEvents = new XmlEvents();
            // The server-side metadata gives PanelReset an explicit colour. Other event types get
            // none.
            serverEvents.AddEventMetadata(new EventTypeData(EventType.PanelReset), new EventMetadata((int)EventType.PanelReset) { Color = "#FFFF0000" });
            // The system configuration holds the serialized EventTypes element and a custom event
            // with ID -7 for doors.
            var directory = new TestDirectory(TestDirectory.Entity(EntityType.SystemConfiguration, Guids.SystemConfiguration, "System",
                new XElement("configElement", new XAttribute("type", SystemConfigurationType.EventTypes), serverEvents.Serialize()),
                new XElement("customEvent", new XAttribute("eventID", -7), new XAttribute("eventName", "Tailgating"), new XAttribute("supportedEntityType", EntityType.Door))));
            var manager = EventMetadataManager.Instance;
            int updates = 0;
            EventTypeData modified = null;
            manager.Updated += (sender, e) => updates++;
            manager.Modified += (sender, e) => modified = e.EventTypeData;

            manager.Initialize(directory.Client.Proxy);
            // Before logon nothing has been loaded, so the indexer returns null.
            Assert.Null(manager[EventType.PanelReset]);

            directory.LogOn();

            // The logon load raises Updated exactly once.
            Assert.Equal(1, updates);
            Assert.Equal("#FFFF0000", manager[EventType.PanelReset].Color);
            // An event with no stored metadata falls back to NormalPriorityColor, and the custom
            // event -7 does the same.
            Assert.Equal(EventMetadataManager.NormalPriorityColor, manager[EventType.UserChange].Color);
            Assert.False(manager.Contains(EventType.Invalid));
            Assert.True(manager.Contains(new EventTypeData(-7)));
            Assert.Equal(EventMetadataManager.NormalPriorityColor, manager[new EventTypeData(-7)].Color);

            // Assigning through the indexer saves to the system configuration and raises Modified,
            // while Updated stays at one.
            manager[EventType.UserChange] = new EventMetadata((int)EventType.UserChange) { Color = EventMetadataManager.HighPriorityColor };

            // Reads back the single EventTypes element stored on the server and deserializes it to
            // confirm the new colour was written.
            string saved = directory.Client.Proxy.EntityManager.SystemConfiguration.GetSystemConfigElements(SystemConfigurationType.EventTypes).Single().Data;
            Assert.Equal(EventMetadataManager.HighPriorityColor, XmlEvents.Deserialize(saved).Metadata[new EventTypeData(EventType.UserChange)].Color);
            Assert.Equal(new EventTypeData(EventType.UserChange), modified);
            Assert.Equal(1, updates);
        }
    }
}
