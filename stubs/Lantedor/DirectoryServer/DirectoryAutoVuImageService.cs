// Stand-in for the client's LPR image service (the host hands it in; the directory server is not rebuilt here): the
// images of the in-process directory's reads, each kept on its read as an image file (JPEG) in base64 in the attributes
// plateImage, contextImage and overviewImage. The thumbnails are the full images: nothing here shrinks them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.LicensePlateManagement.Common.Images;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.Synergis.Common.Interfaces.AutoVu;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryAutoVuImageService : IAutoVuImageService
    {
        readonly InProcessDirectory m_directory;

        public DirectoryAutoVuImageService(InProcessDirectory directory)
        {
            m_directory = directory ?? throw new ArgumentNullException(nameof(directory));
        }

        /// <summary>
        /// The images of the reads, one set a key (a hit's reads share the hit's); reads without an image are left out.
        /// </summary>
        public Task<ICollection<LprImageData>> GetImagesAsync(IEnumerable<PlateReadInfo> reads, bool fullImages)
        {
            var images = new Dictionary<LprImageDataKey, LprImageData>();
            foreach (PlateReadInfo info in reads.Where(r => r?.PlateRead != null && !images.ContainsKey(r.ImageKey)))
            {
                XElement read = LprData.FindRead(m_directory, info.PlateRead.Id);
                var image = new LprImageData(info.ImageKey)
                {
                    LprImage = GetImage(read, "plateImage"),
                    ContextImage = GetImage(read, "contextImage"),
                    OverviewOrTireImage = GetImage(read, "overviewImage")
                };
                if (image.LprImage != null || image.ContextImage != null || image.OverviewOrTireImage != null)
                {
                    images.Add(info.ImageKey, image);
                }
            }
            return Task.FromResult<ICollection<LprImageData>>(images.Values.ToList());
        }

        static byte[] GetImage(XElement read, string attribute)
        {
            string text = (string)read?.Attribute(attribute);
            return string.IsNullOrEmpty(text) ? null : Convert.FromBase64String(text);
        }
    }
}
