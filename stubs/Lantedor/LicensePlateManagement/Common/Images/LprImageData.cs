// Stand-in for the LPR image service's contracts (not available here): the images of a read, as image file bytes.
namespace Lantedor.LicensePlateManagement.Common.Images
{
    public class LprImageData
    {
        public LprImageData(LprImageDataKey imageKey)
        {
            ImageKey = imageKey;
        }

        public LprImageDataKey ImageKey { get; }

        public byte[] LprImage { get; set; }

        public byte[] ContextImage { get; set; }

        public byte[] OverviewOrTireImage { get; set; }
    }
}
