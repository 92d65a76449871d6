// Stand-in for the WPF toolkit (the framework assembly is not here): a window that hosts modal content in its panels.
using System.Windows.Controls;
namespace Lantedor.Windows.Controls
{
    public interface IModalHost
    {
        /// <summary>
        /// The panel that modal content covers whole.
        /// </summary>
        Panel GetModalPanel();

        /// <summary>
        /// The panel that partially modal content covers.
        /// </summary>
        Panel GetPartialModalPanel();
    }
}
