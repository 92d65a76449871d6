/*
 * Checks that the map audit formatters turn an AuditDataStorage holding an old and a new value
 * into AuditData records, and that translating a record fills in its message. Workspace builds a
 * chain of Fakes, so a formatter that reads its workspace sees a caller-filled services collection
 * and a system configuration whose MapManagement element is a given XML string. Payload reads each
 * record's list-change details back from ValueEx. The tests compare item names and change types in
 * the order the formatter yields them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Audit;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Audit;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.XmlBusinessObjects.Map;
using Lantedor.Workspace.Services;
using Xunit;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Tests.PlatformMaps
{
    public class AuditFormatterTests
    {
        /// <summary>
        /// Fresh on each run and used only as the EntityId of every storage, so the records carry
        /// some entity.
        /// </summary>
        static readonly Guid Site = Guid.NewGuid();
        /// <summary>
        /// Every formatter call here gets this same attribute, and the layer test checks that each
        /// record copies its PropertyId.
        /// </summary>
        static readonly AuditAttribute Attribute = new AuditAttribute("4DDC8E4D-C063-42EE-A5F4-B254B9C4D3DF");

        /// <summary>
        /// Minimal descriptor that the faked map service returns, so the formatter can look up a
        /// layer's name by its Id.
        /// </summary>
        sealed class Layer : ILayerDescriptor
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
        }


        /// <summary>
        /// GetSystemConfigElement returns mapManagement only for the MapManagement type under the
        /// system configuration guid, and null for any other request. The workspace reaches it
        /// through Proxy, then EntityManager, then SystemConfiguration, while Services returns the
        /// collection the caller passed in.
        /// </summary>
        static IWorkspace Workspace(ServiceCollection services, string mapManagement = null)
        {
            var configuration = Fake<IBOSystemConfiguration>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["GetSystemConfigElement"] = args => (SystemConfigurationType)args[0] == SystemConfigurationType.MapManagement && (Guid)args[1] == Guids.SystemConfiguration ? mapManagement : null,
            });
            var entities = Fake<IEntityManager>.Of(new Dictionary<string, Func<object[], object>> { ["get_SystemConfiguration"] = args => configuration });
            var proxy = Fake<IDatastoreProxy>.Of(new Dictionary<string, Func<object[], object>> { ["get_EntityManager"] = args => entities });
            return Fake<IWorkspace>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_Services"] = args => services,
                ["get_Proxy"] = args => proxy,
            });
        }

        /// <summary>
        /// The list-change details are kept serialized in ValueEx, and this turns them back into
        /// the list item type so the tests can read ItemName and ChangeType.
        /// </summary>
        static AuditDataListItemAddition Payload(AuditData data) => AuditData.Deserialize<AuditDataListItemAddition>(data.ValueEx);

        [Fact]
        public void MapLayers_RecordsShownHiddenAndOpacityChanges_AndNamesTheLayersFromTheMapService()
        {
            // roads turns from hidden to shown and its opacity changes, doors turns hidden, and
            // gone is left out of the new list.
            Guid roads = Guid.NewGuid(), doors = Guid.NewGuid(), gone = Guid.NewGuid();
            var storage = new AuditDataStorage
            {
                EntityId = Site,
                OldValue = new List<LayerXml> { new LayerXml { Id = roads, IsDisplayed = false, Opacity = 0.5 }, new LayerXml { Id = doors, IsDisplayed = true }, new LayerXml { Id = gone, IsDisplayed = true } },
                NewValue = new List<LayerXml> { new LayerXml { Id = roads, IsDisplayed = true, Opacity = 0.75 }, new LayerXml { Id = doors, IsDisplayed = false } },
            };
            // The fake returns this same list on every GetLayers call, so adding to it later
            // changes what the formatter finds.
            var layers = new List<ILayerDescriptor>();
            var services = new ServiceCollection();
            services.Add(Fake<IMapService>.Of(new Dictionary<string, Func<object[], object>> { ["GetLayers"] = args => layers }));
            var formatter = new AuditFormatterMapLayers { Workspace = Workspace(services) };

            List<AuditData> records = formatter.GetAuditData(storage, Attribute).ToList();

            // Showing roads gives a List record and hiding doors gives a Removing record. The
            // opacity change is a separate Modifying record whose name carries the old and new
            // values, 0.5 and 0.75. gone, which is missing from the new list, produces no record,
            // since exactly three are expected.
            Assert.Equal(new[] { "MapLayer," + roads, "MapLayer," + doors, "MapLayer," + roads + ",Opacity,0.5,0.75" }, records.Select(r => Payload(r).ItemName));
            Assert.Equal(new[] { ListItemAdditionType.List, ListItemAdditionType.Removing, ListItemAdditionType.Modifying }, records.Select(r => Payload(r).ChangeType).ToArray());
            Assert.All(records, r => Assert.Equal(Attribute.PropertyId, r.PropertyId));

            // Without a known layer there is nothing to name.
            Assert.Null(formatter.Translate(records[0], Attribute).Message);

            // Once the map service knows roads, both the shown record and the opacity record
            // translate to resource texts.
            layers.Add(new Layer { Id = roads, Name = "Roads" });
            Assert.Equal(TLanguage.GetString(13143), formatter.Translate(records[0], Attribute).Message);
            Assert.Equal(TLanguage.GetString(13855) + TLanguage.GetString(13854), formatter.Translate(records[2], Attribute).Message);
        }

        [Fact]
        public void SpecificMaps_RecordsAddedRemovedAndEditedLayerTitles()
        {
            // first keeps layer 1 but hides it and changes its opacity, drops layer 2 and adds
            // layer 3. second is a new map, and dropped is a map that was removed.
            Guid first = Guid.NewGuid(), second = Guid.NewGuid(), dropped = Guid.NewGuid();
            var storage = new AuditDataStorage
            {
                EntityId = Site,
                OldValue = new List<SpecificMapConfigurationXml>
                {
                    new SpecificMapConfigurationXml { Id = first, Layers = { new EsriLayer { Id = "1", Title = "Roads", IsDisplayed = true, Opacity = 0.5 }, new EsriLayer { Id = "2", Title = "Rivers", IsDisplayed = true } } },
                    new SpecificMapConfigurationXml { Id = dropped, Layers = { new EsriLayer { Id = "1", Title = "Old" } } },
                },
                NewValue = new List<SpecificMapConfigurationXml>
                {
                    new SpecificMapConfigurationXml { Id = first, Layers = { new EsriLayer { Id = "1", Title = "Roads", IsDisplayed = false, Opacity = 1 }, new EsriLayer { Id = "3", Title = "Parks", IsDisplayed = true } } },
                    new SpecificMapConfigurationXml { Id = second, Layers = { new EsriLayer { Id = "1", Title = "Zones" } } },
                },
            };
            // Built without a Workspace, because every title it needs comes from the stored layers
            // themselves.
            var formatter = new AuditFormatterSpecificMaps();

            List<AuditDataListItemAddition> records = formatter.GetAuditData(storage, Attribute).Select(Payload).ToList();

            // Added titles are the new layer of first (Parks) plus every layer of second (Zones).
            // Removed titles include Roads, whose layer stays but whose IsDisplayed turned off,
            // beside Rivers and the whole dropped map (Old). The edited record carries only Roads'
            // opacity change, from 0.5 to 1.
            Assert.Equal(new[] { "Parks,Zones", "Roads,Rivers,Old", "Roads,Opacity,0.5,1" }, records.Select(r => r.ItemName));
            Assert.Equal(new[] { ListItemAdditionType.Added, ListItemAdditionType.Removed, ListItemAdditionType.Edited }, records.Select(r => r.ChangeType).ToArray());
            // A storage with neither an old nor a new value yields no records at all.
            Assert.Empty(formatter.GetAuditData(new AuditDataStorage(), Attribute));
        }

        [Fact]
        public void MapProvider_StoresTheProviderNamesOfTheChange()
        {
            Guid bing = Guid.NewGuid();
            // One known provider is serialized as the MapManagement XML, which the formatter reads
            // to turn provider ids into names.
            var management = new XmlMapManagement { MapProviders = { new XmlMapProviderConfiguration { ProviderId = bing, Name = "Bing" } } };
            var xml = new StringWriter();
            new XmlSerializer(typeof(XmlMapManagement)).Serialize(xml, management);
            var formatter = new AuditFormatterMapProvider { Workspace = Workspace(new ServiceCollection(), xml.ToString()) };

            // The old value is the known provider, while the new value is a fresh guid that
            // matches no provider.
            AuditData record = formatter.GetAuditData(new AuditDataStorage { EntityId = Site, OldValue = bing, NewValue = Guid.NewGuid() }, Attribute).Single();

            Assert.Equal("Bing", record.OldValue);
            // A provider id that cannot be found is stored as resource text 570 instead of a name.
            Assert.Equal(TLanguage.GetString(570), record.NewValue);
        }
    }
}
