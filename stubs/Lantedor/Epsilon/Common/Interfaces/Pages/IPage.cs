// Stand-in for the client shell's page contract (the host framework is not here): a page (task) of a security
// client, which may be connected to the directory's data and is closed by the monitor.
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IPage : Lantedor.Workspace.Pages.IPage
    {
        bool IsConnected { get; }

        /// <summary>
        /// Closes the page; <paramref name="force"/> closes it without asking to save it.
        /// </summary>
        void Close(bool force);
    }
}
