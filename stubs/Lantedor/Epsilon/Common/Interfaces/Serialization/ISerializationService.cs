// Stand-in for the client workspace's serialization service (the host framework is not here; the workspace hands it
// in): saves and restores the user's layouts; its presence tells that the saved tasks can be read.
namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    public interface ISerializationService
    {
    }
}
