// Stand-in for the media library (not available here): the frame header written ahead of a frame's data in
// a frame-info RTP packet: start time (8 bytes), option (1 byte), frame size (4 bytes).
namespace Lantedor.Video.IO.Implementations
{
    public static class FrameHeader
    {
        public const uint HeaderSize = 13;
    }
}
