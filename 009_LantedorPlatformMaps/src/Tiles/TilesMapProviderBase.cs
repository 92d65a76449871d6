/*
 * Base for map tile providers: the sealed GetTileImage first looks for a PNG named by the tile's
 * quad key in the cache folder, then falls back to the derived class's GetImage. MakeTileImageUrl
 * builds both file paths and URLs from the same quad key, so cache files and server paths share
 * names. The class also implements the standard dispose pattern, with a finalizer that calls
 * Dispose(false).
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Synergis.Common.Config.Define;
using Define = Lantedor.Synergis.Common.Config.Define;

namespace Lantedor.Platform.Maps.Tiles
{
    [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods",
       MessageId = "System.Runtime.InteropServices.SafeHandle.DangerousGetHandle",
       Justification = "Dispose is in a virtual function override.")]
    public abstract class TilesMapProviderBase : GMapProvider, IMapProvider, IDisposable
    {
        /// <summary>
        /// Set by derived classes; when true, GetTileImage never reads disk tiles and always calls
        /// GetImage.
        /// </summary>
        protected bool m_skipCache;

        public abstract bool IsGeoLocalized { get; set; }

        /// <summary>
        /// Gets the cache folder.
        /// </summary>
        /// <value>The cache folder.</value>
        /// <exception cref="System.ArgumentNullException"></exception>
        public string CacheFolder
        {
            get
            {
                return m_baseUri;
            }
            protected set
            {
                // Null or empty values are rejected, so tile lookups always have a folder to
                // combine with.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }
                m_baseUri = value;
            }
        }

        /// <summary>
        /// The initializer runs first; the base constructor then replaces it, and derived
        /// constructors may replace it again through CacheFolder.
        /// </summary>
        private string m_baseUri = MapsHelper.CacheFolder;

        protected TilesMapProviderBase()
            : base(false)
        {
            // Default cache root under the machine application data folder; it applies until a
            // derived class sets a per-map folder.
            m_baseUri = Path.Combine(Define.Product.MachineApplicationData, "MapsCache");
            CacheFolder = m_baseUri;
        }

        /// <summary>
        /// Gets distance between geographic cooridinates in  meters scale unit.
        /// </summary>
        /// <returns>
        /// Returns a distance.
        /// </returns>
        public abstract double GetScale();

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="pos">The position.</param>
        /// <param name="zoom">The zoom.</param>
        /// <returns></returns>
        protected abstract PureImage GetImage(GPoint pos, int zoom);

        /// <summary>
        /// Gets the tile image.
        /// </summary>
        /// <param name="pos">The position.</param>
        /// <param name="zoom">The zoom.</param>
        public sealed override PureImage GetTileImage(GPoint pos, int zoom)
        {
            // With isUri false the quad key file name is joined by Path.Combine, giving a path
            // like "<cache folder>\<quadkey>.png".
            string cachebaseUri = MakeTileImageUrl(m_baseUri, pos, zoom, false);
            if (!m_skipCache && File.Exists(cachebaseUri))
            {
                try
                {
                    // Any read or decode failure is swallowed so the tile is fetched through
                    // GetImage instead.
                    var bytes = File.ReadAllBytes(cachebaseUri);
                    return GMapImageProxy.Instance.FromArray(bytes);
                }
                catch
                {
                    // all exception are catched if reading file is fail. and we will try from server.
                }
            }

            return GetImage(pos, zoom);
        }

        /// <summary>
        /// Makes the tile image URL.
        /// </summary>
        /// <param name="baseUri">The base URI.</param>
        /// <param name="pos">The position.</param>
        /// <param name="zoom">The zoom.</param>
        /// <param name="isUri">is the <paramref name="baseUri"/> an URI or a file path.</param>
        /// <returns></returns>
        protected string MakeTileImageUrl(string baseUri, GPoint pos, int zoom, bool isUri)
        {
            // X and Y are truncated to int before the quad key is computed for the given zoom.
            string quadKey = $"{MapsHelper.TileXyToQuadKey((int)pos.X, (int)pos.Y, zoom)}.png";

            return isUri ? $"{baseUri}{(baseUri.EndsWith("/") ? string.Empty : "/")}{quadKey}" : Path.Combine(baseUri, quadKey);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged 
        /// resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // SuppressFinalize prevents the finalizer from running Dispose(false) again after an
            // explicit dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TilesMapProviderBase()
        {
            // Called with false, so overrides must release only unmanaged state on this path;
            // TilesMapProvider unsubscribes from the proxy only when disposing is true.
            Dispose(false);
        }
    }
}
