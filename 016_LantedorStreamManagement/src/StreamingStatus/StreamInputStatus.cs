using System.Runtime.Serialization;
using System.Text;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// StreamInput status
    /// </summary>
    [DataContract]
    public class StreamInputStatus
    {
        /// <summary>
        /// Creates a new instance of StreamInputStatus
        /// </summary>
        public StreamInputStatus()
        {
            NetworkInputStatus = new NetworkInputStatus();
        }

        /// <summary>
        /// NetworkInput: Network status.
        /// </summary>
        [DataMember]
        public NetworkInputStatus NetworkInputStatus { get; set; }

        /// <summary>
        /// Uri
        /// </summary>
        [DataMember]
        public string Uri { get; set; }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.AppendFormat("Uri:           {0}\r\n", Uri);

            str.AppendFormat("NetworkInput:\r\n");
            str.AppendFormat("{0}", NetworkInputStatus.ToString().Tabify());

            return str.ToString();
        }
    }
}
