// Stand-in for the directory client's custom events (the framework assembly is not here): what a custom event raised
// through the SDK carries besides its fields, such as the tile content it asks to show.
namespace Lantedor.Platform.Interfaces.DatastoreProxy.CustomEvents
{
    public class CustomEventPayload
    {
        /// <summary>
        /// The tile content to show with the event (an entity guid or a serialized content), or null.
        /// </summary>
        public string TileContent { get; set; }
    }
}
