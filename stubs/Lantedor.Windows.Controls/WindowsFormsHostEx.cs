// Stand-in for the WPF toolkit (not available here): the host of a Windows Forms control inside WPF content.
using System.Windows.Forms.Integration;

namespace Lantedor.Windows.Controls
{
    public class WindowsFormsHostEx : WindowsFormsHost
    {
    }
}
