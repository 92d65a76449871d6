// Stand-in for the service-model bridge loader (not available here): registering a bridge keeps its pipe
// name in the domain's data ("BridgePipeName"), beside the "ParentProcessId" that the caller set there.
using System;
using Lantedor.ServiceModel.Interop;

namespace Lantedor.ServiceModel.Publishing
{
    public class ServiceDomainBridgeLoader : MarshalByRefObject, IServiceDomainBridgeLoader
    {
        public void RegisterBridge(string namedPipeName)
        {
            AppDomain.CurrentDomain.SetData("BridgePipeName", namedPipeName);
        }
    }
}
