// Stand-in for the framework's media types (the framework assembly is not here): pixel layouts of decoded frames.
namespace Lantedor.Media.Common
{
    public enum VideoFrameFormat
    {
        Unknown = 0,
        NV12 = 1,
        BGRA = 2,
        ARGB = 3,
        I420 = 4,
    }
}
