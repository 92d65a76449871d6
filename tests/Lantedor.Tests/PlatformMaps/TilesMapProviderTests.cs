using System;
using System.Collections.Generic;
using System.IO;
using GMap.NET;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Lantedor.Tests.PlatformMaps
{
    public class TilesMapProviderTests : IDisposable
    {
        static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };

        readonly Guid m_map = Guid.NewGuid();

        string MapFolder => Path.Combine(MapsHelper.CacheFolder, m_map.ToString("N"));

        public void Dispose()
        {
            if (System.IO.Directory.Exists(MapFolder))
            {
                System.IO.Directory.Delete(MapFolder, true);
            }
        }

        IBOMap Map(Guid version)
        {
            return Fake<IBOMap>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_EntityGuid"] = args => m_map,
                ["get_Version"] = args => version,
                ["get_ServerUris"] = args => new List<string>()
            });
        }

        static IDatastoreProxy Proxy()
        {
            var configuration = Fake<IBOSystemConfiguration>.Of(new Dictionary<string, Func<object[], object>> { ["get_MapManagerId"] = args => Guid.Empty });
            var entityManager = Fake<IEntityManager>.Of(new Dictionary<string, Func<object[], object>> { ["get_SystemConfiguration"] = args => configuration });
            return Fake<IDatastoreProxy>.Of(new Dictionary<string, Func<object[], object>> { ["get_EntityManager"] = args => entityManager });
        }

        [Fact]
        public void GetTileImage_ServesTheCachedQuadKeyTile_UntilTheMapVersionChanges()
        {
            Guid version = Guid.NewGuid();
            using (var provider = new TilesMapProvider("tiles", Proxy(), Map(version), true, 1, 19))
            {
                Assert.Equal(version, MapsHelper.GetMapStatus(new Lantedor.Platform.Maps.Tiles.Storage.FolderTilesStorage(MapsHelper.CacheFolder), m_map).Version);
                File.WriteAllBytes(Path.Combine(MapFolder, "213.png"), Png);

                PureImage tile = provider.GetTileImage(new GPoint(3, 5), 3);

                Assert.Equal(Png, tile.Data.ToArray());
                // A tile the cache lacks is asked of the servers of the map as the directory knows it: unknown here.
                Assert.Null(provider.GetTileImage(new GPoint(0, 0), 3));
            }

            // A new version of the map leaves the cached tiles of the old one aside.
            using (var provider = new TilesMapProvider("tiles", Proxy(), Map(Guid.NewGuid()), true, 1, 19))
            {
                Assert.Null(provider.GetTileImage(new GPoint(3, 5), 3));
            }
        }
    }
}
