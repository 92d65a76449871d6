// Stand-in for the RTSP/RTP streaming library (not available here): reads a stream URL,
// rtsp://owner[:port]/{collection guid}/{media type guid}/{streaming mode}[?version=x.y&elementary={guid}].
using System;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Net.Streaming
{
    public sealed class FusionStreamUriBuilder
    {
        private readonly Uri m_uri;

        private FusionStreamUriBuilder(Uri uri)
        {
            m_uri = uri;
        }

        public static FusionStreamUriBuilder Create(string url)
        {
            return new FusionStreamUriBuilder(new Uri(url));
        }

        /// <summary>
        /// The parts of the URL; throws FormatException when the path does not hold them.
        /// </summary>
        public FusionStreamUri Build()
        {
            string[] segments = m_uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length < 3)
            {
                throw new FormatException("Not a stream URL: " + m_uri);
            }
            var path = new FusionStreamPath
            {
                CollectionId = Guid.Parse(segments[0]),
                MediaType = Guid.Parse(segments[1]),
                StreamingMode = (StreamingMode)Enum.Parse(typeof(StreamingMode), segments[2], true),
                Version = new Version(1, 0),
            };
            foreach (string pair in m_uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = pair.Split('=');
                if (keyValue.Length != 2)
                {
                    continue;
                }
                if (keyValue[0].Equals("version", StringComparison.OrdinalIgnoreCase))
                {
                    path.Version = Version.Parse(Uri.UnescapeDataString(keyValue[1]));
                }
                else if (keyValue[0].Equals("elementary", StringComparison.OrdinalIgnoreCase))
                {
                    path.ElementaryId = Guid.Parse(Uri.UnescapeDataString(keyValue[1]));
                }
            }
            return new FusionStreamUri(m_uri.Authority, path);
        }
    }
}
