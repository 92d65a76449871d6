// Stand-in for the media library (not available here): the kinds of events an archiver records.
namespace Lantedor.Video.IO
{
    public enum ArchiverEventType
    {
        PortListeningStarted,
        PortListeningStopped,
        SelfStarted,
        LostConnection,
        SourceAdded,
        VideoLossDetected,
        MotionDetected,
        RecordingStarted,
        RecordingEnded,
        FileError,
        StreamerConnected,
        StreamerConnectedUDP,
        StreamerDisconnected,
        ClientConnected,
        ClientDisconnected,
        TextData,
        DataIndex,
        Software,
        UnitReset,
        BadFile,
        MotionWithG64,
        EncryptedMotionWithG64,
    }
}
