// Stand-in for the framework's skinned Windows Forms library (not available here): the skinned user control, drawn as a plain one.
namespace Lantedor.Windows.Forms
{
    public class StormUserControl : System.Windows.Forms.UserControl
    {
    }
}
