// Stand-in for the framework's video enumerations (the framework assembly is not here): YUV colour spaces.
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum YuvColorSpace
    {
        Unknown = 0,
        BT_601 = 1,
        BT_709 = 2,
    }
}
