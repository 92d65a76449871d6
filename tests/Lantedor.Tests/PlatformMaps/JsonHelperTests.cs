/*
 * Tests the extension helpers that read an ArcGIS REST services catalogue parsed with Json.NET:
 * how they form the JSON request address, read folders and service entries, and recognise map and
 * tiled map servers. Every helper accepts a null receiver and gives an empty answer instead of
 * throwing. The last test shows which ParentLayerId values mark a top-level layer.
 */
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Maps.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lantedor.Tests.PlatformMaps
{
    public class JsonHelperTests
    {
        sealed class Layer : IEsriLayer
        {
            public string ParentLayerId { get; set; }
        }

        [Fact]
        public void ReadsAMapServerCatalogue()
        {
            JObject catalogue = JObject.Parse("{ 'folders': ['Utilities'], 'services': [ { 'name': 'Roads', 'type': 'MapServer' } ] }");

            JToken service = catalogue.GetServices()[0];

            Assert.Equal("http://host/arcgis/rest/services?f=json", "http://host/arcgis/rest/services".GetJson());
            Assert.Equal("Utilities", (string)catalogue.GetFolders()[0]);
            Assert.Equal("Roads", service.Name());
            Assert.True(service.Type().IsMapServer());
            Assert.False(catalogue.IsTiledMapServer());
            // A map server counts as tiled only when its JSON has a tileInfo object, which the
            // catalogue above lacks.
            Assert.True(JObject.Parse("{ 'tileInfo': { 'rows': 256 } }").IsTiledMapServer());
        }

        [Fact]
        public void NullReceiversGiveEmptyAnswers()
        {
            // Helpers that return strings or collections give null for a null receiver, token
            // readers give an empty string, and IsTiledMapServer gives false.
            Assert.Null(((string)null).GetJson());
            Assert.Null(((JObject)null).GetFolders());
            Assert.Null(((JObject)null).GetServices());
            Assert.Equal(string.Empty, ((JToken)null).Name());
            Assert.Equal(string.Empty, ((JToken)null).Type());
            Assert.False(((JObject)null).IsTiledMapServer());
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("-1", false)]
        [InlineData("0", true)]
        public void HasParent_IsFalseForTopLayers(string parent, bool expected)
        {
            // Only null and "-1" mean no parent, so even "0" counts as a parent id.
            Assert.Equal(expected, new Layer { ParentLayerId = parent }.HasParent());
        }
    }
}
