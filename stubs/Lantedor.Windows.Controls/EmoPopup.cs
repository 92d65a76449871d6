// Stand-in for the WPF toolkit (not available here): the toolkit's popup, a WPF popup in the toolkit's look.
using System.Windows.Controls.Primitives;

namespace Lantedor.Windows.Controls
{
    public class EmoPopup : Popup
    {
    }
}
