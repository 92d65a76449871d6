namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    using System;

    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// Arguments to raise an event to send a ptz command to the underlying camera
    /// </summary>
    public sealed class PTZCommandEventArgs : EventArgs
    {
        /// <summary>
        /// All three fields are readonly, so an instance cannot change after construction and can
        /// be passed to several handlers.
        /// </summary>
        private readonly VideoPTZCommand m_ptzCommand;
        private readonly int m_arg1;
        private readonly int m_arg2;

        /// <summary>
        /// Gets the ptz command to send
        /// </summary>
        public VideoPTZCommand PTZCommand
        {
            get { return this.m_ptzCommand; }
        }

        /// <summary>
        /// Meaning of Arg1 and Arg2 depends on the PTZ command; this class passes them through
        /// without interpreting them.
        /// </summary>
        public int Arg1
        {
            get { return this.m_arg1; }
        }

        public int Arg2
        {
            get { return this.m_arg2; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PTZCommandEventArgs()
        {
            // The default constructor yields the default VideoPTZCommand with both arguments zero,
            // not a "no command" marker.
            this.m_ptzCommand = default(VideoPTZCommand);
            this.m_arg1 = 0;
            this.m_arg2 = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ptzCommand">The ptz command to send</param>
        /// <param name="arg1">first arguments for the command</param>
        /// <param name="arg2">second arguments for the command</param>
        public PTZCommandEventArgs(VideoPTZCommand ptzCommand, int arg1, int arg2)
        {
            this.m_ptzCommand = ptzCommand;
            this.m_arg1 = arg1;
            this.m_arg2 = arg2;
        }
    }
}
