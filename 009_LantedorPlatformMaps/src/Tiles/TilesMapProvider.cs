/*
 * Fetches tile images for one map over HTTPS from the server that currently holds it, accepting
 * only a certificate equal to the one stored for the server that the system's map manager role
 * runs on. A tile is requested first from the last server that answered. If that fails, the cached
 * base is cleared and every server URI listed on the map entity is probed in parallel; the first
 * success becomes the new cache. Entity invalidation events clear that cache or re-read the pinned
 * certificate. The constructor compares the stored map status version with the map's version to
 * decide whether disk-cached tiles are ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Lantedor.Net.Security;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Maps.Tiles
{
    public sealed class TilesMapProvider : TilesMapProviderBase
    {
        /// <summary>
        /// Created once per instance, so every provider instance reports a distinct Id.
        /// </summary>
        private readonly Guid m_id = Guid.NewGuid();
        private string m_cachedBaseUri;
        private readonly string m_mapUriPrefix;
        
        private const string ProviderName = "Maps tiles provider";

        private GMapProvider[] m_overlays;
        private bool m_isGeoLocalized;
        private double m_scaleFactor;
        private readonly int m_maxZoom;
        private PureProjection m_projection;

        /// <summary>
        /// Serializes use of m_cachedBaseUri.
        /// </summary>
        private object m_tileServerfetchLock = new object();

        /// <summary>
        /// Static, so the tile requests in flight of all instances are counted: the process-wide
        /// ServicePointManager validation callback stays installed until the last of them ends.
        /// </summary>
        private static int m_pinnedRequestCount;
        private static readonly object m_pinnedRequestLock = new object();

        private IDatastoreProxy m_proxy;
        private Guid m_mapGuid;

        /// <summary>
        /// Static, so all provider instances share one pinned certificate, and the static
        /// validation callback can read it. Each constructor call and each relevant invalidation
        /// overwrites it.
        /// </summary>
        private static X509Certificate2 m_tileServerCertificate;

        public event EventHandler<string> Error;

        public override Guid Id=> m_id;

        public override bool IsGeoLocalized
        {
            get { return m_isGeoLocalized;}
            // Changing geolocalization also swaps the projection: a Mercator projection for
            // geolocalized maps, otherwise an image projection limited to m_maxZoom.
            set
            {
                m_isGeoLocalized = value;
                if (m_isGeoLocalized)
                {
                    m_projection = NonRestrictedMercatorProjection.Instance;
                }
                else
                {
                    m_projection = new ImageProjection(m_maxZoom);
                }
            }
        }        

        public override string Name
        {
            get
            {
                return ProviderName;
            }
        }

        public override GMapProvider[] Overlays
        {
            get
            {
                // Built lazily as a one-element array holding this provider, so the provider is
                // its own only overlay.
                if (m_overlays == null)
                {
                    m_overlays = new[] { this };
                }
                return m_overlays;
            }
        }

        public override PureProjection Projection
        {
            get { return m_projection; }
        }

        public string CurrentBaseUri => m_cachedBaseUri;

        /// <summary>
        /// Proxy and map must be non-null. Prefix may be null or empty, which leaves the map guid
        /// alone as the URL path.
        /// </summary>
        public TilesMapProvider(string prefix, IDatastoreProxy proxy, IBOMap map, bool isGeoLocalized, double scaleFactor, int maxZoom)
        {
            Guard.ArgumentNotNull(map, nameof(map));
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            m_proxy = proxy;
            m_mapGuid = map.EntityGuid;
            m_scaleFactor = scaleFactor;
            m_isGeoLocalized = isGeoLocalized;
            m_maxZoom = maxZoom;

            //Check prefix are not null and ends with "/"
            if (!string.IsNullOrEmpty(prefix) && !prefix.EndsWith("/"))
            {
                // For example, "tiles" becomes "tiles/", so the guid is joined with exactly one
                // separator.
                prefix = prefix + "/";
            }

            // The guid uses the "N" format (32 hex digits, no dashes), matching the per-map cache
            // folder name below.
            m_mapUriPrefix = $"{prefix}{map.EntityGuid:N}";
            m_cachedBaseUri = null;
            CacheFolder = Path.Combine(MapsHelper.CacheFolder, map.EntityGuid.ToString("N"));
            // Read before subscribing, so a certificate is pinned before any tile is requested; it
            // is null if the role or its server cannot be found.
            m_tileServerCertificate = ExtractTileServerCertificate();
            SubscribeProxy();

            var storage = new Storage.FolderTilesStorage(MapsHelper.CacheFolder);
            // A missing status record means the map is seen for the first time: a record with the
            // map's version and level 0 is written and the cache is used. A version mismatch sets
            // m_skipCache so the base class never reads disk tiles. An equal version leaves the
            // cache in use.
            MapStatusXml mapStatus = MapsHelper.GetMapStatus(storage, map.EntityGuid);
            if (mapStatus == null)
            {
                mapStatus = new MapStatusXml();
                mapStatus.Version = map.Version;
                mapStatus.LevelCompleted = 0;
                MapsHelper.SaveMapStatus(storage, map.EntityGuid, mapStatus);
                m_skipCache = false;
            }
            else if (map.Version != mapStatus.Version)
            {
                m_skipCache = true;
            }

            if (m_isGeoLocalized)
            {
                m_projection = NonRestrictedMercatorProjection.Instance;
            }
            else
            {
                m_projection = new ImageProjection(maxZoom);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing only on explicit disposal detaches the handler, so the proxy's event
            // stops referencing this instance.
            if(disposing)
            {
                UnsubscribeProxy();
            }

            base.Dispose(disposing);
        }

        public override double GetScale()
        {
            return m_scaleFactor;
        }

        /// <summary>
        /// Replaces the value GetScale returns; the projection is not touched.
        /// </summary>
        internal void SetScale(double scaleFactor)
        {
            m_scaleFactor = scaleFactor;
        }

        private void SubscribeProxy()
        {
            if(m_proxy != null)
            {
                m_proxy.EntityManager.EntityInvalidated += OnEntityManagerEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_proxy != null)
            {
                m_proxy.EntityManager.EntityInvalidated -= OnEntityManagerEntityInvalidated;
            }
        }

        private X509Certificate2 ExtractTileServerCertificate()
        {
            // Follows the chain from the system configuration's MapManagerId to the role, then to
            // the role's current server, then to that server's certificate. It returns null as
            // soon as a link is missing.
            var role = m_proxy?.EntityManager.GetEntity<IBORole>(m_proxy.EntityManager.SystemConfiguration.MapManagerId);

            if (role != null)
            {
                var ownerServer = m_proxy.EntityManager.GetEntity<IBOServer>(role.CurrentServer);

                if(ownerServer != null)
                {
                    return m_proxy.WFCertificate.GetCertificate(ownerServer.ServerCertificate, false);
                }                
            }

            return null;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Stream is disposed by the ImageProxy.")]
        protected override PureImage GetImage(GPoint pos, int zoom)
        {
            // Shared with the probe lambdas below, which store their downloaded tile here.
            PureImage image = null;
            // check if we already know the tile server
            if (m_cachedBaseUri != null)
            {
                // Checked again under the lock because another thread may have cleared the cached
                // base while this one waited.
                lock (m_tileServerfetchLock)
                {
                    if (m_cachedBaseUri != null)
                    {
                        try
                        {
                            // The callback is process-wide, so it is installed for this request
                            // and removed in the finally block once no other request needs it.
                            PinServerCertificate(true);
                            string url = MakeTileImageUrl(m_cachedBaseUri, pos, zoom, true);
                            image = GetTileImageUsingHttp(url);
                            return image;
                        }
                        catch (WebException ex)
                        {
                            if (ex.InnerException is AuthenticationException)
                            {
                                // TLS failures are reported through Error as a localized message
                                // instead of being thrown.
                                Error?.Invoke(this, TLanguage.GetString(13770));
                            }

                            HttpWebResponse response = ex.Response as HttpWebResponse;

                            // A 404 from the known server clears the cache and propagates a
                            // localized exception out of GetImage, rather than starting a search
                            // for this tile.
                            if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                            {
                                m_cachedBaseUri = null;					
                                throw new Exception(TLanguage.GetString(12467));
                            }

                            // Any other web failure forgets the server too, so the search below
                            // runs instead of retrying the same server.
                            m_cachedBaseUri = null;
                        }
                        catch (Exception e) // tile not found on the known tile server
                        {
                            e.ToString(); // avoid compiler warning: variable assigned but not used
                            // Any other failure forgets the server, so the search block below
                            // runs.
                            m_cachedBaseUri = null;
                        }
                        finally
                        {
                            PinServerCertificate(false);
                        }
                    }
                }
            }

            // The request failed and everything points to the tile server having moved, locate it and re-download the tile
            lock (m_tileServerfetchLock)
            {
                // check if the tile was updated from a parallel thread
                if (m_cachedBaseUri != null)
                {
                    // Another thread found a server while this one waited for the lock. The call
                    // retries through the fast path, and the reentrant lock lets the recursive
                    // call enter again.
                    return GetImage(pos, zoom);
                }

                // The map entity is re-read so the probe uses its current server list; if the map
                // is unknown, no tile is returned.
                var map = m_proxy.EntityManager.GetEntity<IBOMap>(m_mapGuid);

                if (map == null)
                {
                    return null;
                }

                List<string> serverURIs = map.ServerUris;

                // One event per candidate server; the wait below returns when any of them is set.
                ManualResetEvent[] resetEvents = new ManualResetEvent[serverURIs.Count];
                int i = 0;
                foreach (string serverUri in serverURIs)
                {
                    // A probe signals on success after storing the tile and its server as the new
                    // cache. It also signals on an authentication failure, which ends the wait
                    // early. Any other failure leaves its event unset, so that server never ends
                    // the wait. Each probe keeps the callback installed until it ends, even after
                    // the wait below has returned.
                    Action<string, ManualResetEvent> findIt = (server, resetEvent) =>
                    {
                        PinServerCertificate(true);
                        try
                        {
                            string url = MakeTileImageUrl(server, pos, zoom, true);
                            image = GetTileImageUsingHttp(url);
                            m_cachedBaseUri = server;
                            resetEvent.Set();
                        }
                        catch (WebException ex)
                        {
                            if (ex.InnerException is AuthenticationException)
                            {
                                Error?.Invoke(this, TLanguage.GetString(13770));
                                resetEvent.Set(); // do not re-do it with the other server
                            }
                        }
                        catch (Exception e) // do not find the tile on the server
                        {
                            e.ToString(); // avoid compiler warning: variable assigned but not used
                        }
                        finally
                        {
                            PinServerCertificate(false);
                        }
                    };
                    string mapUriPrexix = $"https://{serverUri}/{m_mapUriPrefix}";
                    resetEvents[i] = new ManualResetEvent(false);
                    // Delegate BeginInvoke runs the probe on a thread-pool thread; the completion
                    // callback calls EndInvoke to finish the asynchronous call.
                    findIt.BeginInvoke(mapUriPrexix, resetEvents[i], ar => findIt.EndInvoke(ar), null);
                    i ++;
                }
                // Waits at most 30000 ms for the first signal. On a timeout, null is returned even
                // if a probe finishes later and writes image and m_cachedBaseUri.
                if (WaitHandle.WaitAny(resetEvents, 30000) == WaitHandle.WaitTimeout)
                {
                    // the wait timeout
                    image = null;
                }
                return image;
            }
        }

        private void OnEntityManagerEntityInvalidated(Object sender, EntityInvalidatedEventArgs args)
        {
            // The role is looked up once per event and compared against each update in the batch.
            var role = m_proxy?.EntityManager.GetEntity<IBORole>(m_proxy.EntityManager.SystemConfiguration.MapManagerId);

            foreach(EventUpdateData update in args.Updates)
            {
                // A change to the map manager role's server configuration can move the map to
                // another server, so both the cached server and the pinned certificate are reset.
                if (role != null && 
                    update.EntityGuid == role.EntityGuid &&
                    update.ValidFlag.HasFlag(ValidFlags.ServerConfiguration))
                {
                    m_cachedBaseUri = null;
                    m_tileServerCertificate = ExtractTileServerCertificate();                    
                }

                // A property change on the role's current server keeps the cached server but
                // re-reads its certificate.
                if(role != null &&
                   update.EntityGuid == role.CurrentServer &&
                   update.IsFlagSet(ValidFlags.Properties))
                {
                    m_tileServerCertificate = ExtractTileServerCertificate();
                }

                // A system configuration property change forces the next tile request to search
                // the server list again.
                if(update.EntityGuid == Guids.SystemConfiguration &&
                    update.IsFlagSet(ValidFlags.Properties))
                {
                    m_cachedBaseUri = null;
                }
            }            
        }

        /// <summary>
        /// Installs the validation callback for one more request, or drops one request and removes
        /// the callback when no request is left.
        /// </summary>
        private static void PinServerCertificate(bool pin)
        {
            lock (m_pinnedRequestLock)
            {
                m_pinnedRequestCount += pin ? 1 : -1;
                ServicePointManager.ServerCertificateValidationCallback = m_pinnedRequestCount > 0 ? OnValidateRemoteCertificate : (RemoteCertificateValidationCallback)null;
            }
        }

        /// <summary>
        /// Accepts a connection only when the presented certificate is an X509Certificate2 that
        /// TlsUtil considers equal to the pinned one. The chain and policyErrors are not consulted,
        /// so acceptance depends solely on that match.
        /// </summary>
        private static bool OnValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            var cert2 = cert as X509Certificate2;

            if(cert2 != null &&
                TlsUtil.CertificateEquals(cert2, m_tileServerCertificate))
            {
                return true;
            }

            return false;
        }
    }
}
