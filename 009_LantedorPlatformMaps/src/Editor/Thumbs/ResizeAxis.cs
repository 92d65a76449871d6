/*
 * Bit flags for resize directions; diagonals combine compass bits, e.g. SouthWest = 8 | 4 = 12,
 * while Width and Height have their own bits.
 */
namespace Lantedor.Platform.Maps.Editor.Thumbs
{
    [System.Flags]
    public enum ResizeAxis
    {
        None = 0,

        East = 1,

        North = 2,
        NorthWest = North | West,
        NorthEast = North | East,

        West = 4,
        SouthWest = South | West, //12
        South = 8,
        SouthEast = South | East,

        Width = 16,
        Height = 32
    }
}
