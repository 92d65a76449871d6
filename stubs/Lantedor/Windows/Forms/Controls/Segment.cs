// Stand-in for the UI framework's skinned Windows Forms controls (the framework assembly is not here): a segment of a
// segmented bar.
namespace Lantedor.Windows.Forms.Controls
{
    public class Segment : System.Windows.Forms.Control
    {
        static SkinManager s_skinManager;

        public static void SetSkinManager(SkinManager skinManager)
        {
            s_skinManager = skinManager;
        }

        protected override void OnCreateControl()
        {
            s_skinManager?.Apply(this);
            base.OnCreateControl();
        }
    }
}
