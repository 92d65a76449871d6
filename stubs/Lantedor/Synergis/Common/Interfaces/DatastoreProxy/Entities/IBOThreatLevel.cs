// Stand-in for the directory client's threat level entity (the framework assembly is not here).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOThreatLevel : IBOEntity
    {
        /// <summary>
        /// The colour of the level, as text (e.g. "#FF0000").
        /// </summary>
        string Color { get; }

        int Level { get; }
    }
}
