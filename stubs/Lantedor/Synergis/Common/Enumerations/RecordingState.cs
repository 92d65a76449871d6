// Stand-in for the SDK's enumeration (the framework assembly is not here): a camera's recording state, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum RecordingState
    {
        Unknown,
        Metadata,
        MetadataVideo,
        NotAvailableAnymore,
        NotRecording,
        Recording,
        RecordingNoPlayback,
        Starting,
        Stopped,
        Video,
        VideoMetadata
    }
}
