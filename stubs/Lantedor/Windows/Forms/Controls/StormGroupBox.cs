// Stand-in for the UI framework's skinned Windows Forms controls (the framework assembly is not here).
namespace Lantedor.Windows.Forms.Controls
{
    public class StormGroupBox : System.Windows.Forms.GroupBox
    {
        /// <summary>
        /// The skin every control of this kind is painted with.
        /// </summary>
        public static SkinManager SkinManager { get; set; }

        protected override void OnCreateControl()
        {
            SkinManager?.Apply(this);
            base.OnCreateControl();
        }
    }
}
