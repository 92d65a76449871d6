// Stand-in for the framework's service-model fault contract (the framework assembly is not here): what a server
// sends back when a call fails, naming the type of the exception it met.
using System;
using System.Runtime.Serialization;

namespace Lantedor.ServiceModel
{
    [DataContract]
    public class RemoteFault
    {
        public RemoteFault()
        {
        }

        public RemoteFault(Exception exception)
        {
            ExceptionType = exception.GetType();
            Message = exception.Message;
        }

        [DataMember]
        public Type ExceptionType { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
