// Stand-in for the framework's network constants (the framework assembly is not here): well-known ports.
namespace Lantedor.Net
{
    public static class IpPorts
    {
        /// <summary>
        /// The well-known RTSP port.
        /// </summary>
        public const int Rtsp = 554;
    }
}
