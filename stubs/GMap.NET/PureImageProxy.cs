// Stand-in for GMap.NET (not served by a registry): turns encoded tile bytes into tile images.
using System.IO;

namespace GMap.NET
{
    public abstract class PureImageProxy
    {
        public abstract PureImage FromStream(Stream stream);

        public PureImage FromArray(byte[] data)
        {
            using (var stream = new MemoryStream(data, 0, data.Length, false, true))
            {
                return FromStream(stream);
            }
        }
    }
}
