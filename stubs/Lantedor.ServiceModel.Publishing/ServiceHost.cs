// Stand-in for the service model's host (the service domains are not here): the host of the services this process
// publishes, which the process's service portal reaches them through.
namespace Lantedor.ServiceModel.Publishing
{
    public class ServiceHost
    {
        public ServiceHost()
            : this("Default")
        {
        }

        public ServiceHost(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
