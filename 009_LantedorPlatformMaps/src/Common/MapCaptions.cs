/*
 * Text ids of the captions of the map layers that map items declare with the MapLayer attribute.
 */
namespace Lantedor.Platform.Maps.Common
{
    public enum MapCaptions
    {
        CaptionMacros = 12610,

        CaptionTileLayouts = 12611
    }
}
