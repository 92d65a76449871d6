// Stand-in for the framework's event launcher (the framework assembly is not here): a receiver of launched events that
// tells whether it must get them synchronously.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IEventLauncherSynchronize
    {
        bool Synchronize { get; }
    }
}
