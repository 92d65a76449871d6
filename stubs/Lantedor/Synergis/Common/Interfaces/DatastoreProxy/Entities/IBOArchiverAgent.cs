// Stand-in for the directory client's entity contract (the framework assembly is not here): the agent of an archiver role.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOArchiverAgent : IBOAgent
    {
        void SetDatabaseConfiguration(IDatabaseConfiguration databaseConfiguration);
    }
}
