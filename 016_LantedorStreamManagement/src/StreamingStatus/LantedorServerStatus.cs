using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// Represents all known properties of the Lantedor server
    /// </summary>
    [DataContract]
    public class LantedorServerStatus
    {
        /// <summary>
        /// Gets or sets the Id of the Lantedor server
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the Lantedor server port
        /// </summary>
        [DataMember]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the Lantedor server address
        /// </summary>
        [DataMember]
        public string Addresses { get; set; }

        /// <summary>
        /// Gets or sets the Lantedor server subnet
        /// </summary>
        [DataMember]
        public Guid Subnet { get; set; }

        /// <summary>
        /// Gets or sets the Lantedor server subnet name
        /// </summary>
        [DataMember]
        public string SubnetName { get; set; }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            str.AppendFormat("Id:            {0}\r\n", Id);
            str.AppendFormat("IP:            {0}\r\n", Addresses);
            str.AppendFormat("Port:          {0}\r\n", Port);
            str.AppendFormat("Subnet:        {0}\r\n", Subnet);
            str.AppendFormat("SubneNet name: {0}", SubnetName);
            return str.ToString();
        }
    }
}
