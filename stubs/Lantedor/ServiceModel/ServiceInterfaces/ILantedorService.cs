// Stand-in for the service model's base contract (the framework assembly is not here): a service of a service domain.
namespace Lantedor.ServiceModel.ServiceInterfaces
{
    public interface ILantedorService
    {
    }
}
