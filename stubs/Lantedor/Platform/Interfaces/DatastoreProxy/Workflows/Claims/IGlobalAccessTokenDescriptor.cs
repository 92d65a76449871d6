// Stand-in for the directory client's token workflow (the directory server is not rebuilt): a token asked for once,
// for no entity in particular.
namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public interface IGlobalAccessTokenDescriptor : IAccessTokenDescriptor
    {
    }
}
