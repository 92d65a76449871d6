// Stand-in for the framework's enumerations (the framework assembly is not here): how a stream travels on the network.
namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public enum NetworkTransports
    {
        Unicast = 0,
        Multicast,
    }
}
