using System;
using System.Windows.Forms;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A window that shows a web page in an embedded browser, for when no browser of the system can open it.
    /// </summary>
    public class WebBrowserDlg : Form
    {
        private readonly System.Windows.Forms.WebBrowser m_browser = new System.Windows.Forms.WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };

        public WebBrowserDlg()
        {
            Width = 1024;
            Height = 768;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(m_browser);
            m_browser.DocumentTitleChanged += OnBrowserDocumentTitleChanged;
        }

        /// <summary>
        /// Shows the page at the address, modally over the owner (null for none).
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("The address of the page is missing.", nameof(url));
            }
            Text = url;
            m_browser.Navigate(url);
            return owner != null ? ShowDialog(owner) : ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_browser.DocumentTitleChanged -= OnBrowserDocumentTitleChanged;
                m_browser.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnBrowserDocumentTitleChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_browser.DocumentTitle))
            {
                Text = m_browser.DocumentTitle;
            }
        }
    }
}
