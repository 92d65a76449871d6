// Stand-in for the service model's host (the service domains are not here): the portal of this process.
namespace Lantedor.ServiceModel.Publishing.Core
{
    public static class GlobalServiceHost
    {
        public static ServicePortal ServicePortal { get; } = new ServicePortal();

        /// <summary>
        /// The host of the services this process publishes, once set.
        /// </summary>
        public static ServiceHost ServiceHost { get; private set; }

        public static void SetServiceHost(ServiceHost host)
        {
            ServiceHost = host;
        }
    }
}
