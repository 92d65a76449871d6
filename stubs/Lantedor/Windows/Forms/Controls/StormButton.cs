// Stand-in for the framework's skinned Windows Forms library (not available here): the skinned button, drawn as a
// plain button that shows its image and/or text and its tool tip.
using System.Windows.Forms;

namespace Lantedor.Windows.Forms.Controls
{
    public class StormButton : Button
    {
        readonly ToolTip m_toolTip = new ToolTip();
        string m_toolTipText;
        bool m_showText = true;
        string m_text = string.Empty;

        public StormButton()
        {
            Behavior = new ButtonBehavior(this, null);
        }

        public ButtonBehavior Behavior { get; set; }

        public bool ShowImage { get; set; } = true;

        public bool ShowText
        {
            get { return m_showText; }
            set { m_showText = value; base.Text = value ? m_text : string.Empty; }
        }

        public override string Text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; base.Text = m_showText ? m_text : string.Empty; }
        }

        public string ToolTip
        {
            get { return m_toolTipText; }
            set { m_toolTipText = value; m_toolTip.SetToolTip(this, value); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_toolTip.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// How the button looks and reacts: its skin style, whether it animates and whether it stays pressed.
        /// </summary>
        public class ButtonBehavior
        {
            public ButtonBehavior(StormButton button, StormButtonSkinManager.ButtonStyle? style)
            {
                Button = button;
                Style = style;
            }

            public StormButton Button { get; }

            public StormButtonSkinManager.ButtonStyle? Style { get; }

            public bool Animate { get; set; }

            public bool IsToggled { get; set; }
        }
    }
}
