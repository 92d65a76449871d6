namespace Lantedor.StreamManagement
{
    /// <summary>
    /// A class containing the custom parameters name to use while sending session requests 
    /// to the streaming server. Note that those custom parameters are supposed to be in a different
    /// RTSP header.
    /// </summary>
    /// <example>Note that those values are also used by PTZ messages send by video client to video 
    /// server. Video server re-uses those parameters every time it sends a PTZ message.</example>
    public static class StreamSessionParameters
    {
        /// <summary>
        /// Custom RTSP header field name used to send to the server a message to notify it that 
        /// a session should be refreshed to prevent it to time out.
        /// </summary>
        public const string KeepAlive = "KeepAlive";

        /// <summary>
        /// Custom RTSP header field used to notify the server that the server-side recorder should open
        /// an I-Frame at the current point in the stream; useful when a user skips TOO fast 
        /// and badly could use a keyframe when none is currently distrbuted.
        /// </summary>
        public const string KeyFrameRequest = "KeyFrameRequest";

        /// <summary>
        /// Custom RTSP header field name to send pan/tilt/zoom coordinate values needed to move a camera to a new position.
        /// </summary>
        public const string PtzCoordinates = "PtzCoordinates";

        /// <summary>
        /// Custom RTSP header field name used to refresh the view level of a session.
        /// </summary>
        public const string ViewLevelRefresh = "ViewLevelRefresh";
    }
}
