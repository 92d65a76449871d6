// Stand-in for GMap.NET's presentation layer (not served by a registry): makes tile images from encoded bytes,
// refusing bytes that are not a PNG, JPEG, GIF or BMP image.
using System.IO;

namespace GMap.NET.WindowsPresentation
{
    public class GMapImageProxy : PureImageProxy
    {
        public static readonly GMapImageProxy Instance = new GMapImageProxy();

        public override PureImage FromStream(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            byte[] bytes = data.ToArray();
            if (!IsImage(bytes))
            {
                throw new InvalidDataException("The tile data is not an image.");
            }
            data.Position = 0;
            return new GMapImage { Data = data };
        }

        static bool IsImage(byte[] b)
        {
            return (b.Length > 8 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47)
                || (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8)
                || (b.Length > 6 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                || (b.Length > 2 && b[0] == 'B' && b[1] == 'M');
        }
    }
}
