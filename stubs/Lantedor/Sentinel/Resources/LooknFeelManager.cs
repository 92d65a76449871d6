// Stand-in for the framework's look and feel (the framework assembly is not here): the skin the Windows Forms parts of
// the client share.
using Lantedor.Windows.Forms;

namespace Lantedor.Sentinel.Resources
{
    public class LooknFeelManager
    {
        public SkinManager SkinManager { get; } = new SkinManager();
    }
}
