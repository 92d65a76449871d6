// Stand-in for the directory client's token workflow (the directory server is not rebuilt): a token asked for each of
// some inputs (entities).
namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public interface IAccessTokenDescriptor<T> : IAccessTokenDescriptor
    {
    }
}
