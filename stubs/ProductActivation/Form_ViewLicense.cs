// Stand-in for the licence library (not available here): the licence view of a product. No licence can be had
// here, so it always refuses: getLicense answers 0 (no licence) and every licensed count is 0. The window shows
// the product, its version, the tags in use and that no licence is installed.
using System.Drawing;
using System.Windows.Forms;

namespace ProductActivation
{
    public class Form_ViewLicense : Form
    {
        public int m_NumCurrentTagUsed;

        readonly Label m_label;

        readonly string m_product;

        public Form_ViewLicense(string packageId, string featureId, string productName, string productVersion, int numCurrentTagUsed)
        {
            m_NumCurrentTagUsed = numCurrentTagUsed;
            Text = productName + " - License";
            ClientSize = new Size(420, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            m_label = new Label { Location = new Point(12, 12), Size = new Size(396, 80) };
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(333, 105) };
            Controls.Add(m_label);
            Controls.Add(close);
            AcceptButton = close;
            m_product = productName + " " + productVersion;
        }

        /// <summary>
        /// The licensed number of tags; 0: no licence.
        /// </summary>
        public int getLicense()
        {
            return 0;
        }

        public int getLicenseSecurityCenter_NumCamera()
        {
            return 0;
        }

        public int getLicenseSecurityCenter_NumScenari()
        {
            return 0;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            m_label.Text = string.Format("{0}\r\nNo licence is installed on this machine.\r\nTags in use: {1}", m_product, m_NumCurrentTagUsed);
            base.OnLoad(e);
        }
    }
}
