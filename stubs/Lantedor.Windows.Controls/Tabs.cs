// Stand-in for the WPF toolkit (not available here): a row of tabs (a segmented control), each showing one of its items.
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class Tabs : TabControl
    {
    }
}
