// Stand-in for the client shell's page contract (the host framework is not here): a page that shows a map, in
// operation or design mode.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IMappingPage
    {
        CanvasMode CanvasMode { get; set; }

        /// <summary>
        /// The centre of the map the page shows.
        /// </summary>
        Lantedor.Geometry.Coordinate Center { get; set; }

        /// <summary>
        /// The zoom level of the map the page shows.
        /// </summary>
        double Zoom { get; set; }

        event System.EventHandler CanvasModeChanged;
    }
}
