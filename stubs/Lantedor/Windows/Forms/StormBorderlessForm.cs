// Stand-in for the framework's skinned Windows Forms library (not available here): the borderless dialog form, drawn as a plain form.
namespace Lantedor.Windows.Forms
{
    public class StormBorderlessForm : System.Windows.Forms.Form
    {

        /// <summary>The look and feel every form of this kind is painted with.</summary>
        public static Lantedor.Sentinel.Resources.LooknFeelManager LooknFeelManager { get; set; }
    }
}
