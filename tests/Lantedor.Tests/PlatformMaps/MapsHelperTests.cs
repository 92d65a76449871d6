/*
 * Checks the map helpers for the tile folder, tile addressing and server kind. Each test instance
 * gets its own temporary folder, which Dispose removes with everything in it. The status test
 * saves a map's status there and reads it back. The theories check the quadkey digits made from
 * tile coordinates and the server kind judged from an address.
 */
using System;
using System.IO;
using Lantedor.Platform.Maps.Configuration;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Platform.Maps.Tiles.Storage;
using Xunit;

namespace Lantedor.Tests.PlatformMaps
{
    public class MapsHelperTests : IDisposable
    {
        /// <summary>
        /// A new Guid in the folder name keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "h09status" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (System.IO.Directory.Exists(m_folder))
            {
                System.IO.Directory.Delete(m_folder, true);
            }
        }

        [Fact]
        public void MapStatus_IsSavedInTheMapFolderAndReadBack()
        {
            var storage = new FolderTilesStorage(m_folder);
            Guid map = Guid.NewGuid();
            Guid version = Guid.NewGuid();

            // A map with no saved status reads back as null rather than as a default status.
            Assert.Null(MapsHelper.GetMapStatus(storage, map));
            Assert.True(MapsHelper.SaveMapStatus(storage, map, new MapStatusXml { Version = version, LevelCompleted = 7 }));

            // The status file sits in a subfolder named by the map Guid in its hyphenless N form.
            Assert.True(File.Exists(Path.Combine(m_folder, map.ToString("N"), "status.xml")));
            MapStatusXml status = MapsHelper.GetMapStatus(storage, map);
            Assert.Equal(version, status.Version);
            Assert.Equal(7, status.LevelCompleted);
        }

        /// <summary>
        /// Each digit joins one bit of x with one bit of y, highest level first. For x 3 (011) and
        /// y 5 (101) at level 3 the pairs give 0+2·1=2, then 1+0=1, then 1+2=3, so 213. Level 0
        /// gives no digits whatever the coordinates.
        /// </summary>
        [Theory]
        [InlineData(3, 5, 3, "213")]
        [InlineData(0, 0, 1, "0")]
        [InlineData(1, 1, 1, "3")]
        [InlineData(5, 5, 0, "")]
        public void TileXyToQuadKey_InterleavesTheBitsFromTheHighestLevel(int x, int y, int level, string quadKey)
        {
            Assert.Equal(quadKey, MapsHelper.TileXyToQuadKey(x, y, level));
        }

        /// <summary>
        /// An address ending in an XML file name, in any letter case, is a configuration file. A
        /// portal item page, a rest services root and a MapServer endpoint each get their own kind,
        /// and a null address falls back to SingleMap.
        /// </summary>
        [Theory]
        [InlineData("https://host/maps/config.XML", MapConfigurationType.XmlFile)]
        [InlineData("https://www.arcgis.com/home/item.html?id=1", MapConfigurationType.ArcGisPortal)]
        [InlineData("https://services.arcgis.com/x/rest/services/a/MapServer", MapConfigurationType.SingleMap)]
        [InlineData("https://host/arcgis/rest/services/", MapConfigurationType.ArcGisConfiguration)]
        [InlineData("https://host/arcgis/rest/services/a/MapServer", MapConfigurationType.SingleMap)]
        [InlineData(null, MapConfigurationType.SingleMap)]
        public void GetMapServerType_TellsTheKindOfServerFromItsAddress(string url, MapConfigurationType type)
        {
            Assert.Equal(type, MapsHelper.GetMapServerType(url));
        }
    }
}
