// Stand-in for the UI framework's Windows Forms skins (the framework assembly is not here): the colours the skinned
// controls draw with.
using System.Drawing;

namespace Lantedor.Windows.Forms
{
    public class SkinManager
    {
        public Color BackColor { get; set; } = SystemColors.Control;

        public Color ForeColor { get; set; } = SystemColors.ControlText;

        public Color BorderColor { get; set; } = SystemColors.ControlDark;

        /// <summary>
        /// Paints a control with the skin's colours.
        /// </summary>
        public void Apply(System.Windows.Forms.Control control)
        {
            control.BackColor = BackColor;
            control.ForeColor = ForeColor;
        }
    }
}
