using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Lantedor.StreamManagement.StreamingStatus.RtspEvents;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// Status class use to transfer the status of LiveBuilder
    /// </summary>
    [DataContract]
    [KnownType(typeof(PlayEvent))]
    [KnownType(typeof(PauseEvent))]
    [KnownType(typeof(SetupEvent))]
    [KnownType(typeof(ErrorEvent))]
    [KnownType(typeof(DescribeEvent))]
    [KnownType(typeof(TeardownEvent))]
    [KnownType(typeof(KeepAliveEvent))]
    [KnownType(typeof(DisconnectEvent))]
    public class AgentStatus
    {
        /// <summary>
        /// All the Redirectors and Archivers in the agent.
        /// </summary>
        [DataMember]
        public List<ArchiverStatus> Archivers
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        [DataMember]
        public string Error
        {
            get; set;
        }

        /// <summary>
        /// Represents a status for the unicast redirector.
        /// </summary>
        [DataMember]
        public List<RedirectorStatus> Redirectors
        {
            get;
            set;
        }

        /// <summary>
        /// Our default constructor.
        /// </summary>
        public AgentStatus()
        {
            Redirectors = new List<RedirectorStatus>();
            Archivers = new List<ArchiverStatus>();
        }

        /// <summary>
        /// Deserializes the specified XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>The deserialized string from an XML.</returns>
        public static AgentStatus Deserialize(string xml)
        {
            var dcs = new DataContractSerializer(typeof(AgentStatus));
            var reader = new XmlTextReader(new StringReader(xml));
            reader.DtdProcessing = DtdProcessing.Prohibit;
            reader.XmlResolver = null;
            return (AgentStatus)dcs.ReadObject(reader);
        }

        /// <summary>
        /// Combines a <see cref="AgentStatus"/> object with the current instance.
        /// </summary>
        /// <param name="newAgentStatus">The new <see cref="AgentStatus"/> object.</param>
        public void Combine(AgentStatus newAgentStatus)
        {
            Redirectors.AddRange(newAgentStatus.Redirectors);
            Archivers.AddRange(newAgentStatus.Archivers);

            if (Error == null)
            {
                Error = newAgentStatus.Error;
            }
            else
            {
                if (newAgentStatus.Error != null)
                {
                    Error = Error + "\r\n\r\n" + newAgentStatus.Error;
                }
            }
        }

        /// <summary>
        /// Gets the archiver.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The archiver.</returns>
        public ArchiverStatus GetArchiver(string sessionId)
        {
            return Archivers.FirstOrDefault(o => o.Session == sessionId);
        }

        /// <summary>
        /// Gets the redirector.
        /// </summary>
        /// <param name="sessionId">The session id to search for its redirector.</param>
        /// <returns>The redirector</returns>
        public RedirectorStatus GetRedirectorFromOutputSession(string sessionId)
        {
            return Redirectors.FirstOrDefault(o => o.StreamOutputStatus.NetworkOutptuts.Any(x => x.Session == sessionId));
        }

        /// <summary>
        /// Gets the redirector.
        /// </summary>
        /// <param name="sessionId">The session id to search for its redirector.</param>
        /// <returns>
        /// The redirector
        /// </returns>
        public RedirectorStatus GetRedirectorFromInputSession(string sessionId)
        {
            return Redirectors.FirstOrDefault(o => o.StreamInputStatus.NetworkInputStatus.Session == sessionId);
        }

        /// <summary>
        /// Gets the complete redirector chain of the input session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns></returns>
        public IEnumerable<RedirectorStatus> GetRedirectorChainFromInputSession(string sessionId)
        {
            var chain = new List<RedirectorStatus>();

            var redirectEntries = Redirectors.Where(o => o.StreamOutputStatus.NetworkOutptuts.Any(x => x.Session == sessionId));

            chain.AddRange(redirectEntries);
            foreach (var status in redirectEntries)
            {
                chain.AddRange(GetRedirectorChainFromInputSession(status.StreamInputStatus.NetworkInputStatus.Session));
            }

            return chain;
        }

        /// <summary>
        /// Gets the sessions of archivers that we are aware of
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetArchiverSessions()
        {
            var outputSessions = new HashSet<string>();
            List<string> inputSessions = new List<string>();

            foreach (var redirectorStatus in Redirectors)
            {
                inputSessions.Add(redirectorStatus.StreamInputStatus.NetworkInputStatus.Session);

                foreach (var session in redirectorStatus.StreamOutputStatus.NetworkOutptuts.Select(x => x.Session))
                {
                    outputSessions.Add(session);
                }
            }

            return inputSessions.Where(o => !outputSessions.Contains(o));
        }

        /// <summary>
        /// Gets the complete redirector chain of the output session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns></returns>
        public RedirectorStatusNode GetRedirectorChainFromOutputSession(string sessionId)
        {
            var redirectEntry = Redirectors.Where(o => o.StreamInputStatus.NetworkInputStatus.Session == sessionId).FirstOrDefault();
            if (redirectEntry == null)
            {
                return null;
            }

            RedirectorStatusNode node = new RedirectorStatusNode(redirectEntry);

            foreach (NetworkOutputStatus output in redirectEntry.StreamOutputStatus.NetworkOutptuts)
            {
                RedirectorStatusNode child = GetRedirectorChainFromOutputSession(output.Session);
                if (child != null)
                {
                    node.Children.Add(child);
                }
            }

            return node;
        }

        /// <summary>
        /// Retrieves the redirector status associated with the specified lantedor service id.
        /// </summary>
        /// <param name="lantedorServiceId">The lantedor service id.</param>
        /// <returns>The redirector status.</returns>
        public RedirectorStatus GetRedirectorForServiceId(string lantedorServiceId)
        {
            var redirector = Redirectors.Where(o => o.LantedorServiceId == lantedorServiceId).FirstOrDefault();
            return redirector;
        }

        /// <summary>
        /// Retrieves the redirector status associated with the specified lantedor server id.
        /// </summary>
        /// <param name="lantedorServerId">The lantedor service id.</param>
        /// <returns>The redirector status.</returns>
        public IEnumerable<RedirectorStatus> GetRedirectorsInLantedorServer(Guid lantedorServerId)
        {
            var redirector = Redirectors.Where(o => o.LantedorServerStatus.Id == lantedorServerId);
            return redirector;
        }

        /// <summary>
        /// Serializes the instance to XML.
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            StringWriter stringWriter = new StringWriter();
            DataContractSerializer dcs = new DataContractSerializer(typeof(AgentStatus));

            using (XmlWriter writer = XmlWriter.Create(stringWriter, new XmlWriterSettings() { Indent = true }))
            {
                dcs.WriteObject(writer, this);
            }

            return stringWriter.ToString();
        }

        /// <summary>
        /// Retrieves the string representation of this object.
        /// </summary>
        /// <param name="xml">if set to <c>true</c> [output xml format].</param>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public string ToString(bool xml)
        {
            if (xml)
            {
                return Serialize();
            }

            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Error))
            {
                sb.AppendFormat("Error: {0}\r\n", Error);
            }

            if (Redirectors.Count > 0)
            {
                sb.AppendLine("Redirectors:");
                foreach (RedirectorStatus status in Redirectors)
                {
                    sb.AppendFormat("{0}\r\n", status.ToString().Tabify());
                    sb.AppendLine("--------------------------------");
                }
            }

            if (Archivers.Count > 0)
            {
                sb.AppendLine("Archivers:");
                foreach (ArchiverStatus archiver in Archivers)
                {
                    sb.AppendFormat("{0}\r\n", archiver.ToString().Tabify());
                    sb.AppendLine("--------------------------------");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Retrieves the string representation of this object.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ToString(true);
        }
    }

    /// <summary>
    /// Represents a redirector status node.
    /// </summary>
    public class RedirectorStatusNode
    {
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public RedirectorStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public List<RedirectorStatusNode> Children { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectorStatusNode"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public RedirectorStatusNode(RedirectorStatus status)
        {
            Status = status;
            Children = new List<RedirectorStatusNode>();
        }
    }
}
