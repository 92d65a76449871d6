// Stand-in for the framework's media types (the framework assembly is not here): the codecs of the video streams.
namespace Lantedor.Media.Common
{
    public enum EncodingType
    {
        Unknown = 0,
        Jpeg = 1,
        Mpeg4 = 2,
        H264 = 3,
        H265 = 4,
        Mpeg2 = 5,
    }
}
