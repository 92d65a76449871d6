// Stand-in for the framework's media types (the framework assembly is not here): the size a frame is coded in and
// the size it is shown in.
namespace Lantedor.Media.Common
{
    public struct VideoFrameDimension
    {
        public VideoFrameDimension(Resolution codedResolution, Resolution renderingResolution)
        {
            CodedResolution = codedResolution;
            RenderingResolution = renderingResolution;
        }

        public Resolution CodedResolution { get; }

        public Resolution RenderingResolution { get; }
    }
}
