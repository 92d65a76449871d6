// Stand-in for the media library (not available here): an event recorded in an archive file.
using System;

namespace Lantedor.Video.IO
{
    public interface IG64Event
    {
        string Note { get; set; }

        DateTime Timestamp { get; set; }

        ArchiverEventType Type { get; set; }

        int Value { get; set; }

        string XmlData { get; set; }
    }
}
