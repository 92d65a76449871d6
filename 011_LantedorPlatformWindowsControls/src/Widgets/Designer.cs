using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    /// <summary>
    /// The design surface whose selected elements the <see cref="DesignerWidget"/>s of its side panel edit.
    /// </summary>
    public class Designer : Canvas
    {
    }
}
