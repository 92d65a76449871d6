/*
 * Yields the message's debug context, or empty text for null arguments or a non-RtspMessage
 * message.
 */
using Lantedor.Net.Streaming.Rtsp;

namespace Lantedor.StreamManagement.Extensions
{
    public static class RtspMessageReceivedEventArgsExtensions
    {
        public static string GetDebugContext(this RtspMessageReceivedEventArgs self)
            => self?.Message is RtspMessage message ? message.GetDebugContext() : string.Empty;
    }
}
