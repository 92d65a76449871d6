namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// The state of the archiver: this can be used by the player to know what state the archiver is at. Shouldn't really do much with it, as
    /// it is mostly used for diagnostics and customer messages (Player won't do much with it, archiver might use it to stop work on current player and move to the next).
    /// </summary>
    /// <remarks>In NetworkBytes this is a uint16, ArchiverPlaybackState in rtcp on Archiver and State in rtcp in Player</remarks>
    public enum ArchiverPlaybackState : byte
    {
        /// <summary>
        /// The state is undefined.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Archiver is querying the database. (Can take a couple of seconds)
        /// </summary>
        QueryDatabase = 1,

        /// <summary>
        /// Archiver is searching the file system for video. (Can take a few seconds)
        /// </summary>
        SearchingFiles = 2,

        /// <summary>
        /// Archiver is querying the unit assigned to the video of the time we queried relative to the current starting archiver time.
        /// </summary>
        QueryUnitSequence = 3,

        /// <summary>
        /// Archiver is querying the unit for the data bytes of the video. Note this is a separate state from QueryUnitSequence since one is best effort and the 
        /// other needs to first succeed. Hence a player might be interested in getting the current state for diagnistics and they can see what they are up to.
        /// </summary>
        RequestUnitData = 4,
    }
}
