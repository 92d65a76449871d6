// Stand-in for the workspace host's page persistence (the host framework is not here): what a page keeps of itself when
// the workspace saves its tasks.
using System.Runtime.Serialization;

namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    [DataContract(Name = "PageLayout", Namespace = "Lantedor.Sentinel.Common.Interfaces.Pages")]
    public class PageLayoutBaseSerializationData
    {
        [DataMember(Name = "Name")]
        public string Name { get; set; }
    }
}
