// Stand-in for the media archive reader (the framework's file format library is not here): how an archive file is
// watermarked.
using System.Collections.Generic;

namespace Lantedor.Video.IO
{
    public class WatermarkInfo
    {
        public WatermarkInfo(bool isWatermarked, IEnumerable<WatermarkParam> watermarkParams)
        {
            IsWatermarked = isWatermarked;
            WatermarkParams = new List<WatermarkParam>(watermarkParams ?? new WatermarkParam[0]);
        }

        public bool IsWatermarked { get; }

        public IList<WatermarkParam> WatermarkParams { get; }
    }
}
