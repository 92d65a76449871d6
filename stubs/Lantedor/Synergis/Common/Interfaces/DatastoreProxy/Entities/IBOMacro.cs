// Stand-in for the directory client's entity contract (the framework assembly is not here): a macro.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOMacro : IBOEntity
    {
    }
}
