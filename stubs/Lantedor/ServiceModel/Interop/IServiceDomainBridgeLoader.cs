// Stand-in for the service model's interop contract (not available here): what the bridge loader of a service domain offers.
namespace Lantedor.ServiceModel.Interop
{
    public interface IServiceDomainBridgeLoader
    {
        void RegisterBridge(string namedPipeName);
    }
}
