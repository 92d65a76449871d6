/*
 * A map item that opens a box of links (to maps or entities) when it is clicked.
 */
namespace Lantedor.Platform.Maps.Items
{
    public interface ILinksItem
    {
        /// <summary>
        /// True while the box of links is open.
        /// </summary>
        bool IsLinksBoxOpen { get; }
    }
}
