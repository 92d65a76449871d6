// Stand-in for the G-Net server (a server that other machines connect to; not rebuilt here): the network server of
// the client, which publishes its services through its own service host.
namespace Lantedor.ServiceModel.Publishing
{
    public class GNetServer
    {
        public GNetServer()
        {
            ServiceHost = new ServiceHost("G-Net");
        }

        public ServiceHost ServiceHost { get; }
    }
}
