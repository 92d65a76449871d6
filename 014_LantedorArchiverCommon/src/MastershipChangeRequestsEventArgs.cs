using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common
{
    /// <summary>
    /// EventArgs for archiver mastership change events.
    /// </summary>
    [DataContract]
    public class MastershipChangeRequestsEventArgs : System.EventArgs
    {
        /// <summary>
        /// Mastership change requests.
        /// </summary>
        [DataMember]
        public MastershipChangeRequests Requests { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requests">Collection of requests.</param>
        public MastershipChangeRequestsEventArgs(IEnumerable<MastershipChangeRequest> requests)
            : this()
        {
            Requests.AddRange(requests);
        }

        public MastershipChangeRequestsEventArgs()
        {
            Requests = new MastershipChangeRequests();
        }
    }
}
