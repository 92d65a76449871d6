/*
 * The color a shape or label takes while its entity is in one state (the state's number), and
 * whether it is shown in that state.
 */
using System.Windows.Media;

namespace Lantedor.Platform.Maps.MapObjects
{
    public class MapItemStateColor
    {
        public int State { get; set; }

        public Color Color { get; set; }

        public bool Visible { get; set; }
    }
}
