// Stand-in for the SDK's contract (the framework assembly is not here): an object that knows the client application it
// runs in.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces
{
    public interface IApplicationAware
    {
        ApplicationType ApplicationType { get; }
    }
}
