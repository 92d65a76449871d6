// Stand-in for the client shell's page contract (the host framework is not here): a page that shows the view of a
// plug-in (its ICustomPageAdapter) and saves the plug-in's own state with the task.
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.Pages;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface ICustomPage : IUserTaskPage
    {
        /// <summary>
        /// The plug-in object that supplies the adapter.
        /// </summary>
        object RealInstance { get; }

        /// <summary>
        /// Shows another view in the page.
        /// </summary>
        void SetView(UIElement view);
    }
}
