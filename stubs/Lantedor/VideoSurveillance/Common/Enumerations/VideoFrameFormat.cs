// Stand-in for the framework's video enumerations (the framework assembly is not here): pixel layouts of frames
// (NV12 and Nv12 are one layout under the two spellings the parts use).
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum VideoFrameFormat
    {
        Unknown = 0,
        I420 = 1,
        Yv12 = 2,
        NV12 = 3,
        Nv12 = NV12,
        P010 = 4,
        YUV422 = 5,
        BGRA = 6,
        RGB24 = 7,
    }
}
