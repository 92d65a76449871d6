using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Cache
{
    public class CacheBoundariesChangedEventArgs : EventArgs
    {
        public List<IDateTimeRange> DateTimeRanges { get; private set; }
        public bool Incremental { get; private set; }

        public CacheBoundariesChangedEventArgs(List<IDateTimeRange> dateTimeRanges, bool incremental)
        {
            DateTimeRanges = dateTimeRanges;
            Incremental = incremental;
        }
    }
}
