// Stand-in for the video framework's definitions (the framework assembly is not here): the file extensions of media
// archives (lower case): plain archive files (.g64) and containers of them (.g64x).
namespace Lantedor.VideoSurveillance.Common
{
    public static class GlobalDefinitions
    {
        /// <summary>
        /// The extensions of all media files the client opens.
        /// </summary>
        public static readonly string[] SupportedMediaExtensions = { ".g64", ".g64x" };

        /// <summary>
        /// The extensions of container media files.
        /// </summary>
        public static readonly string[] FileContainerMediaExtensions = { ".g64x" };
    }
}
