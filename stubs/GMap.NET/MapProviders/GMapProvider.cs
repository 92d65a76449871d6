// Stand-in for GMap.NET (not served by a registry): the base of the tile providers, with the HTTP download of a
// tile that the providers call. A failed request throws its WebException (a 404 carries its response).
using System;
using System.IO;
using System.Net;
using GMap.NET.WindowsPresentation;

namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        public static PureImageProxy TileImageProxy = GMapImageProxy.Instance;

        public static int TimeoutMs = 5 * 1000;

        protected GMapProvider(bool register)
        {
        }

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract PureProjection Projection { get; }

        public abstract GMapProvider[] Overlays { get; }

        public abstract PureImage GetTileImage(GPoint pos, int zoom);

        protected PureImage GetTileImageUsingHttp(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = TimeoutMs;
            request.ReadWriteTimeout = TimeoutMs * 6;
            request.Accept = "*/*";

            using (var response = (HttpWebResponse)request.GetResponse())
            using (Stream responseStream = response.GetResponseStream())
            {
                return TileImageProxy.FromStream(responseStream);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
