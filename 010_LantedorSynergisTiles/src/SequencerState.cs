namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Describes where the <see cref="SequentialRotationDisplay"/> is in its Displaying sequence.
    /// </summary>
    public enum SequencerState
    {
        /// <summary>
        /// The display is not displaying anything
        /// </summary>
        Idle = 0, 

        /// <summary>
        /// Sequencer has fired a Play but has not gotten the required event to move to the next state.
        /// </summary>
        WaitingForBaseline, 

        /// <summary>
        /// Sequencer has changed the baseline indicating that the next tile is ready to be displayed, but didn't get the required 
        /// event to say the next tile is loaded.
        /// </summary>
        WaitingForPrepare, 

        /// <summary>
        /// Sequencer has been told to prepare a tile and has not yet received an event stating that it is done preparing.
        /// </summary>
        Preparing, 

        /// <summary>
        /// Sequencer has requested to go to preview and has not received the done event.
        /// </summary>
        WaitingForDisplay, 

        /// <summary>
        /// Sequencer has started display.
        /// </summary>
        Displaying
    }
}
