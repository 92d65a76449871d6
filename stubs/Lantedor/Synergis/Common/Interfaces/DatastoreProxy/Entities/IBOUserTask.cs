// Stand-in for the directory client's task entity (the framework assembly is not here): a public task, an entity of the
// directory.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOUserTask : IBOEntity, IUserTask
    {
        /// <summary>
        /// The name of the task (the entity's name).
        /// </summary>
        new string Name { get; set; }
    }
}
