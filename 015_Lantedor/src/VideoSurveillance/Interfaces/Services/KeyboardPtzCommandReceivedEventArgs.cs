namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Runtime.Serialization;

    using Lantedor.Serialization;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// KeyboardPtzCommandReceivedEventArgs
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class KeyboardPtzCommandReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Arg1
        /// </summary>
        [DataMember]
        public int Arg1 { get; set; }

        /// <summary>
        /// Arg2
        /// </summary>
        [DataMember]
        public int Arg2 { get; set; }

        /// <summary>
        /// CameraNumber
        /// </summary>
        [DataMember]
        public int CameraNumber { get; set; }

        /// <summary>
        /// PtzCommandType
        /// </summary>
        [DataMember]
        public PtzCommandType PtzCommandType { get; set; }

        /// <summary>
        /// ReturnValue
        /// </summary>
        [DataMember]
        public bool ReturnValue { get; set; }

        /// <summary>
        /// PTZ command arguments. 
        /// </summary>
        /// <param name="commandTypeCode">Command type.</param>
        /// <param name="arg1">Arg1.</param>
        /// <param name="arg2">Arg2.</param>
        /// <param name="cameraNumber">Camera number.</param>
        public KeyboardPtzCommandReceivedEventArgs(PtzCommandType commandTypeCode, int arg1, int arg2, int cameraNumber)
        {
            // A handler reports whether the command was carried out through ReturnValue, which
            // starts false; CameraNumber is the keyboard's camera number, not an entity id.
            this.PtzCommandType = commandTypeCode;
            this.Arg1 = arg1;
            this.Arg2 = arg2;
            this.CameraNumber = cameraNumber;
        }
    }
}
