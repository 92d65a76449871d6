// Stand-in for the client's LPR image service contract (the host hands the service in): fetches the images of reads.
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.LicensePlateManagement.Common.Images;
using Lantedor.LicensePlateManagement.Interfaces;

namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    public interface IAutoVuImageService
    {
        /// <summary>
        /// The images of the reads, full size or thumbnails; reads whose images cannot be had are left out.
        /// </summary>
        Task<ICollection<LprImageData>> GetImagesAsync(IEnumerable<PlateReadInfo> reads, bool fullImages);
    }
}
