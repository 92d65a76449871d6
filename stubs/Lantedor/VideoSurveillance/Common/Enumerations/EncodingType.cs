// Stand-in for the framework's video enumerations (the framework assembly is not here): the codecs of the video streams.
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum EncodingType
    {
        Unknown = 0,
        Jpeg = 1,
        Mjpeg = Jpeg,
        Mpeg4 = 2,
        H264 = 3,
        H265 = 4,
        Mpeg2 = 5,
    }
}
