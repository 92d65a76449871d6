// Stand-in for the RTSP/RTP streaming library (not available here): the X-SrcFilters field: the media types asked for (guids, comma separated).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    public class RtspHeaderSourceFilters : RtspHeaderField
    {
        public RtspHeaderSourceFilters(IEnumerable<Guid> mediaTypes)
            : base("X-SrcFilters", string.Join(",", mediaTypes))
        {
        }

        public List<Guid> MediaTypes => Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
    }
}
