/*
 * A map item that answers a smart click: it tells where it looks, and turns to the clicked position.
 */
namespace Lantedor.Platform.Maps.Logic.SmartClick
{
    public interface ISmartClickCapable
    {
        SmartClickInformations GetSmartClickInformations();

        /// <summary>
        /// Turns to the clicked position and shows the item's entity (in a tile when asked).
        /// </summary>
        void OnSmartClick(SmartClickPosition position, bool displayInTile);
    }
}
