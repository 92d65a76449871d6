/*
 * Carries a matrix command received from a keyboard, with two integer arguments. All three are
 * serialized data-contract members and stay settable after construction.
 */
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Runtime.Serialization;

    using Lantedor.Serialization;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// KeyboardMatrixCommandReceivedEventArgs
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class KeyboardMatrixCommandReceivedEventArgs : EventArgs
    {
        [DataMember]
        public int Arg1 { get; set; }

        [DataMember]
        public int Arg2 { get; set; }

        [DataMember]
        public MatrixCommand MatrixCommand { get; set; }

        /// <summary>
        /// The commandTypeCode parameter is stored in MatrixCommand. Both arguments are stored
        /// unchecked, so their meaning depends on the command.
        /// </summary>
        public KeyboardMatrixCommandReceivedEventArgs(MatrixCommand commandTypeCode, int arg1, int arg2)
        {
            this.MatrixCommand = commandTypeCode;
            this.Arg1 = arg1;
            this.Arg2 = arg2;
        }
    }
}
