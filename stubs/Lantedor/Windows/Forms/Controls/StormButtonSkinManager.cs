// Stand-in for the framework's skinned Windows Forms library (not available here): the button skins.
namespace Lantedor.Windows.Forms.Controls
{
    public class StormButtonSkinManager
    {
        public enum ButtonStyle
        {
            PreviousButton,
            NextButton
        }

        /// <summary>The skin the buttons are painted with.</summary>
        public static SkinManager SkinManager { get; private set; }

        public static void SetSkinManager(SkinManager skinManager)
        {
            SkinManager = skinManager;
        }
    }
}
