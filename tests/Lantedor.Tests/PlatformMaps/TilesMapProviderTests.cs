/*
 * Checks how the tile provider gets a map's tiles: from its local cache folder first, then over
 * HTTPS from the servers that the map entity lists. Fake directory objects stand for the map, the
 * map manager role and that role's server. The server's stored certificate thumbprint decides
 * which server certificate the provider accepts. Serve runs a small TLS tile server on a loopback
 * port in a background thread, so each fetch goes through a real handshake and HTTP exchange.
 * Dispose deletes the map's cache folder, which is keyed by a map Guid made fresh for each test
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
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
        /// <summary>
        /// Fixed body that every tile server sends back, and that the tests compare fetched or
        /// cached tiles against.
        /// </summary>
        static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };

        readonly Guid m_map = Guid.NewGuid();

        /// <summary>
        /// The provider's cache folder for this map, inside the shared cache folder and named by
        /// the map Guid in N form.
        /// </summary>
        string MapFolder => Path.Combine(MapsHelper.CacheFolder, m_map.ToString("N"));

        public void Dispose()
        {
            if (System.IO.Directory.Exists(MapFolder))
            {
                System.IO.Directory.Delete(MapFolder, true);
            }
        }

        /// <summary>
        /// Fake map whose getters return this test's map Guid, the given version and a fresh list
        /// of the server addresses. The dictionary keys name the faked members, with getters in
        /// their get_ form.
        /// </summary>
        IBOMap Map(Guid version, params string[] serverUris)
        {
            return Fake<IBOMap>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_EntityGuid"] = args => m_map,
                ["get_Version"] = args => version,
                ["get_ServerUris"] = args => new List<string>(serverUris)
            });
        }

        /// <summary>
        /// Directory with no map manager: its id is Guid.Empty and no entity or certificate lookup
        /// is faked, so the provider can learn no server and no pinned certificate from it.
        /// </summary>
        static IDatastoreProxy Proxy()
        {
            var configuration = Fake<IBOSystemConfiguration>.Of(new Dictionary<string, Func<object[], object>> { ["get_MapManagerId"] = args => Guid.Empty });
            var entityManager = Fake<IEntityManager>.Of(new Dictionary<string, Func<object[], object>> { ["get_SystemConfiguration"] = args => configuration });
            return Fake<IDatastoreProxy>.Of(new Dictionary<string, Func<object[], object>> { ["get_EntityManager"] = args => entityManager });
        }

        /// <summary>
        /// The directory's chain from the map manager role to its current server, whose stored certificate is pinned.
        /// </summary>
        static IDatastoreProxy Proxy(IBOMap map, X509Certificate2 pinned)
        {
            // GetEntity answers only these three Guids, and the dictionary indexer throws for any
            // other, so a lookup outside this chain fails at once.
            Guid roleGuid = Guid.NewGuid(), serverGuid = Guid.NewGuid();
            var entities = new Dictionary<Guid, object>
            {
                [map.EntityGuid] = map,
                [roleGuid] = Fake<IBORole>.Of(new Dictionary<string, Func<object[], object>> { ["get_CurrentServer"] = args => serverGuid }),
                [serverGuid] = Fake<IBOServer>.Of(new Dictionary<string, Func<object[], object>> { ["get_ServerCertificate"] = args => pinned.Thumbprint })
            };
            var configuration = Fake<IBOSystemConfiguration>.Of(new Dictionary<string, Func<object[], object>> { ["get_MapManagerId"] = args => roleGuid });
            var entityManager = Fake<IEntityManager>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_SystemConfiguration"] = args => configuration,
                ["GetEntity"] = args => entities[(Guid)args[0]]
            });
            // The certificate store returns the pinned certificate only for its own thumbprint,
            // and null for any other.
            var certificates = Fake<IWFCertificate>.Of(new Dictionary<string, Func<object[], object>> { ["GetCertificate"] = args => Equals(args[0], pinned.Thumbprint) ? pinned : null });
            return Fake<IDatastoreProxy>.Of(new Dictionary<string, Func<object[], object>> { ["get_EntityManager"] = args => entityManager, ["get_WFCertificate"] = args => certificates });
        }

        /// <summary>
        /// A local HTTPS tile server on a free port: each request gets the PNG bytes, until a connection fails.
        /// With a gate, a first connection holds the server's one-place queue, so a client connects only once the gate is open.
        /// </summary>
        static TcpListener Serve(X509Certificate2 certificate, WaitHandle gate = null)
        {
            // Port 0 lets the system pick a free port, and callers read the port back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Without a gate the backlog is as large as the system allows. With a gate it is 0,
            // and the held client below takes the place in the queue.
            listener.Start(gate == null ? (int)SocketOptionName.MaxConnections : 0);
            TcpClient held = gate == null ? null : new TcpClient();
            held?.Connect((IPEndPoint)listener.LocalEndpoint);
            new Thread(() =>
            {
                try
                {
                    if (gate != null)
                    {
                        gate.WaitOne();
                        // Once the gate opens, the held connection is accepted and dropped first,
                        // so the next accept is a real client.
                        listener.AcceptTcpClient().Close();
                        held.Close();
                    }
                    while (true)
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (var ssl = new SslStream(client.GetStream()))
                        {
                            ssl.AuthenticateAsServer(certificate);
                            var reader = new StreamReader(ssl, Encoding.ASCII);
                            // Reads request lines up to the blank line that ends the headers; the
                            // request itself is not inspected.
                            while (!string.IsNullOrEmpty(reader.ReadLine()))
                            {
                            }
                            // Connection: close, together with the using block that ends the
                            // connection, means each request gets a fresh TLS connection.
                            byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: {Png.Length}\r\nConnection: close\r\n\r\n");
                            ssl.Write(head, 0, head.Length);
                            ssl.Write(Png, 0, Png.Length);
                        }
                    }
                }
                catch (Exception)
                {
                    // The client refused the certificate, or the server was stopped.
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void GetTileImage_FetchesAMissingTileFromTheMapServers_OnlyOverThePinnedCertificate()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlatformMaps");
            var served = new X509Certificate2(Path.Combine(folder, "TileServer.pfx"), string.Empty);
            var other = new X509Certificate2(Path.Combine(folder, "OtherServer.cer"));
            Guid version = Guid.NewGuid();

            TcpListener server = Serve(served);
            // The map lists its server as host and port with no scheme, and the provider builds
            // the HTTPS base address from that.
            string serverUri = $"127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}";
            IBOMap map = Map(version, serverUri);
            using (var provider = new TilesMapProvider("tiles", Proxy(map, served), map, true, 1, 19))
            {
                // Tile (3,5) at level 3 is fetched from the server because the cache folder holds
                // no file for it.
                Assert.Equal(Png, provider.GetTileImage(new GPoint(3, 5), 3).Data.ToArray());
                // The base address joins the server, the first constructor argument and the map
                // Guid in N form.
                Assert.Equal($"https://{serverUri}/tiles/{m_map:N}", provider.CurrentBaseUri);
            }
            server.Stop();

            // A server whose certificate is not the one the directory stores for the map manager's server gives no tile.
            server = Serve(served);
            map = Map(version, $"127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}");
            // The server presents the same certificate as before, but the directory now stores
            // another certificate's thumbprint for the map manager's server, so the TLS check must
            // fail.
            using (var provider = new TilesMapProvider("tiles", Proxy(map, other), map, true, 1, 19))
            {
                string error = null;
                provider.Error += (sender, message) => error = message;

                Assert.Null(provider.GetTileImage(new GPoint(3, 5), 3));
                Assert.NotNull(error);
                // No server was accepted, so the provider holds no base address.
                Assert.Null(provider.CurrentBaseUri);
            }
            server.Stop();
        }

        [Fact]
        public void GetTileImage_KeepsThePinnedCertificate_ForAProbeThatAnswersAfterTheSearchReturned()
        {
            var served = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlatformMaps", "TileServer.pfx"), string.Empty);
            var gate = new ManualResetEvent(false);
            // The slow server is gated: its held connection fills its queue, so the provider's
            // connection to it waits until the gate opens.
            TcpListener fast = Serve(served), slow = Serve(served, gate);
            string slowUri = $"127.0.0.1:{((IPEndPoint)slow.LocalEndpoint).Port}";
            // The map lists the fast server first and the slow one second.
            IBOMap map = Map(Guid.NewGuid(), $"127.0.0.1:{((IPEndPoint)fast.LocalEndpoint).Port}", slowUri);
            using (var provider = new TilesMapProvider("tiles", Proxy(map, served), map, true, 1, 19))
            {
                string error = null;
                provider.Error += (sender, message) => error = message;

                Assert.Equal(Png, provider.GetTileImage(new GPoint(3, 5), 3).Data.ToArray());
                // The slower server takes its probe's connection only after the search returned the faster one's tile.
                gate.Set();
                // Polls for up to about ten seconds, in 100 tries of 100 ms, and stops early on an
                // error or once the base address points at the slow server.
                for (int i = 0; i < 100 && error == null && !provider.CurrentBaseUri.Contains(slowUri); i++)
                {
                    Thread.Sleep(100);
                }

                Assert.Null(error);
                // The late probe was still checked against the pinned certificate and, having
                // passed, became the current base address without raising Error.
                Assert.Equal($"https://{slowUri}/tiles/{m_map:N}", provider.CurrentBaseUri);
            }
            fast.Stop();
            slow.Stop();
        }

        [Fact]
        public void GetTileImage_ServesTheCachedQuadKeyTile_UntilTheMapVersionChanges()
        {
            Guid version = Guid.NewGuid();
            using (var provider = new TilesMapProvider("tiles", Proxy(), Map(version), true, 1, 19))
            {
                // Building the provider has already written the map's status, holding the map
                // version, into the cache folder.
                Assert.Equal(version, MapsHelper.GetMapStatus(new Lantedor.Platform.Maps.Tiles.Storage.FolderTilesStorage(MapsHelper.CacheFolder), m_map).Version);
                // 213 is the quadkey of tile (3,5) at level 3, so this file is the cached copy of
                // that tile.
                File.WriteAllBytes(Path.Combine(MapFolder, "213.png"), Png);

                PureImage tile = provider.GetTileImage(new GPoint(3, 5), 3);

                Assert.Equal(Png, tile.Data.ToArray());
                // A tile the cache lacks is asked of the servers of the map as the directory knows it: unknown here.
                Assert.Null(provider.GetTileImage(new GPoint(0, 0), 3));
            }

            // A new version of the map leaves the cached tiles of the old one aside.
            using (var provider = new TilesMapProvider("tiles", Proxy(), Map(Guid.NewGuid()), true, 1, 19))
            {
                // With another version the stored status no longer matches, so the cached tile is
                // ignored, and no server is known to fetch it from.
                Assert.Null(provider.GetTileImage(new GPoint(3, 5), 3));
            }
        }
    }
}
