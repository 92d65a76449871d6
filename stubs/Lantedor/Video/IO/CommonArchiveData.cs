// Stand-in for the media library (not available here): the option byte of an archived frame.
using System;

namespace Lantedor.Video.IO
{
    [Flags]
    public enum CommonArchiveData : byte
    {
        None = 0,
        KeyFrame = 1,
    }
}
