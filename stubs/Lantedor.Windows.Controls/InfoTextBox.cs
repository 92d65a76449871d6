// Stand-in for the WPF toolkit (the framework assembly is not here): a text box (the filter boxes set no information text).
using System.Windows.Controls;
namespace Lantedor.Windows.Controls
{
    public class InfoTextBox : TextBox
    {
    }
}
