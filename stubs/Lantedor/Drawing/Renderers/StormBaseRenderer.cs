// Stand-in for the UI framework's tool strip renderer (the framework assembly is not here): draws tool strips with the
// professional renderer of Windows Forms.
using System.Windows.Forms;

namespace Lantedor.Drawing.Renderers
{
    public class StormBaseRenderer : ToolStripProfessionalRenderer
    {
    }
}
