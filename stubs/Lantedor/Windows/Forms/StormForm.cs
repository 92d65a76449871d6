// Stand-in for the UI framework's skinned Windows Forms form (the framework assembly is not here).
using Lantedor.Sentinel.Resources;

namespace Lantedor.Windows.Forms
{
    public class StormForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The look and feel every form of this kind is painted with.
        /// </summary>
        public static LooknFeelManager LooknFeelManager { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            LooknFeelManager?.SkinManager.Apply(this);
            base.OnLoad(e);
        }
    }
}
