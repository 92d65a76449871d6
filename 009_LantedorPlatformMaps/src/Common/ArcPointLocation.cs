/*
 * Identifies a point's position on an arc: its start, middle or end.
 */
namespace Lantedor.Platform.Maps.Common
{
    public enum ArcPointLocation
    {
        Start,
        Middle,
        End,
    }
}
