// Stand-in for the map platform's contract (not available here): the page (task) of the client shell that shows a map; the shell moves it between its monitors.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapPage : Lantedor.Epsilon.Common.Interfaces.Pages.IPage
    {
        /// <summary>
        /// Shows the page on the next monitor of the workspace.
        /// </summary>
        void MoveToNextMonitor();
    }
}
