/*
 * A list of mastership change requests marked for data contract serialization, with a private
 * array property that copies items out and appends incoming ones.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Common
{
    [CollectionDataContract]
    public class MastershipChangeRequests : List<MastershipChangeRequest>
    {
        [DataMember]
        private MastershipChangeRequest[] InnerList
        {
            get => ToArray();
            // Assignment appends to the items already held rather than replacing them.
            set => AddRange(value);
        }

        public MastershipChangeRequests()
        {
        }

        public MastershipChangeRequests(IEnumerable<MastershipChangeRequest> requests)
        {
            AddRange(requests);
        }
    }
}
