/*
 * Serializable internal exception in namespace d whose three constructors pass the message, inner
 * exception or serialization data straight to System.Exception.
 */
using System;
using System.Runtime.Serialization;

namespace d
{
    [Serializable]
    internal class Exception : global::System.Exception
    {
        /// <summary>
        /// Protected so that only deserialization and derived types can use it to rebuild an
        /// instance from stored data.
        /// </summary>
        protected Exception(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
        public Exception(string message, global::System.Exception innerException) : base(message, innerException) {}
        public Exception(string message) : base(message) {}
    }
}
