using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// Network output status.
    /// </summary>
    [DataContract]
    public class StreamOutputStatus
    {
        /// <summary>
        /// Gets the list of network outputs.
        /// </summary>
        [DataMember]
        public List<NetworkOutputStatus> NetworkOutptuts { get; private set; }

        /// <summary>
        /// Gets or sets the Uri.
        /// </summary>
        [DataMember]
        public string Uri { get; set; }

        /// <summary>
        /// Creates a new instance of StreamOutputStatus
        /// </summary>
        public StreamOutputStatus()
        {
            NetworkOutptuts = new List<NetworkOutputStatus>();
        }

        /// <summary>
        /// Get the network output corresponding to the sessionId
        /// </summary>
        /// <param name="sessionId">connected sessionId</param>
        public NetworkOutputStatus GetNetworkOutput(string sessionId)
        {
            return NetworkOutptuts.Where(o => o.Session == sessionId).FirstOrDefault();
        }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.AppendFormat("Uri:           {0}\r\n", Uri);

            str.AppendFormat("NetworkOutptuts:");
            foreach (NetworkOutputStatus networkOutput in NetworkOutptuts)
            {
                str.AppendLine();
                str.Append(networkOutput.ToString().Tabify());
            }

            return str.ToString();
        }
    }
}
