/*
 * Units of an icon's anchor point: pixels from the left or top, a share of the icon's size, or pixels
 * counted from the bottom (or right) edge.
 */
namespace Lantedor.Platform.Maps.Layers
{
    public enum HotSpotUnits
    {
        Pixel,

        Percentage,

        FromBottom
    }
}
