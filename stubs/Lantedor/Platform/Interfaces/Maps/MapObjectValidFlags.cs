// Stand-in for the map platform's contract (not available here): what changed in a map object when its views are told to refresh.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    [Flags]
    public enum MapObjectValidFlags
    {
        None = 0,

        Position = 1,

        Appearance = 2,

        Link = 4,

        All = Position | Appearance | Link
    }
}
