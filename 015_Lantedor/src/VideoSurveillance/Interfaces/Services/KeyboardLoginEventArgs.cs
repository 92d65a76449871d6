namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Runtime.Serialization;
    using Lantedor.Serialization;

    /// <summary>
    /// KeyboardLoginEventArgs
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class KeyboardLoginEventArgs : EventArgs
    {
        /// <summary>
        /// Password
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// PinNumber
        /// </summary>
        [DataMember]
        public string PinNumber { get; set; }

        /// <summary>
        /// ReturnValue
        /// </summary>
        [DataMember]
        public bool ReturnValue { get; set; }

        /// <summary>
        /// Login arguments. 
        /// </summary>
        /// <param name="pinNumber">Pin number used to login</param>
        /// <param name="password">Password used to login</param>
        public KeyboardLoginEventArgs(string pinNumber, string password)
        {
            // Event data for a keyboard login; a handler reports success through ReturnValue,
            // which starts false.
            this.PinNumber = pinNumber;
            this.Password = password;
        }
    }
}
