// Stand-in for the SDK's search contract (the framework assembly is not here): the set of filters a search provider offers.
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface ISearchFilter
    {
        void Initialize(IWorkspace workspace);
    }
}
