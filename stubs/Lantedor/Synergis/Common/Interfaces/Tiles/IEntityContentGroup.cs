// Stand-in for the tile framework's content group (the framework assembly is not here): a content group that shows an
// entity (e.g. a door with its cameras).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IEntityContentGroup : ITileContentGroup
    {
        /// <summary>
        /// Gets the entity the group shows.
        /// </summary>
        System.Guid EntityGuid { get; }
    }
}
