/*
 * Loads the about-the-software rich text into the m_tb document when the window is built, sets a
 * localized title, closes on Escape, and passes clicked hyperlinks to the operating system to
 * open. If the document can't be retrieved or loaded, a plain message box reports it and the
 * window still opens with whatever content it had.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Lantedor.Platform.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.CustomWindow;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Interaction logic for CopyrightsDialog.xaml
    /// </summary>
    public partial class CopyrightsDialog : CustomWindow
    {
        public CopyrightsDialog()
        {
            InitializeComponent();
            LoadCopyrightInfo();
            Title = TLanguage.GetString(8514);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void OnNavigationRequested(object sender, RequestNavigateEventArgs e)
        {
            string navigateUri = e.Uri.ToString();
            Process.Start(new ProcessStartInfo(navigateUri));
            e.Handled = true;
        }

        private void LoadCopyrightInfo()
        {
            try
            {
                using (var stream = DocumentsHelper.RetrieveDocument("AboutTheSoftware.rtf"))
                {
                    // The range spans the whole document, so loading the RTF replaces any existing
                    // content rather than appending to it.
                    var tr = new TextRange(m_tb.Document.ContentStart, m_tb.Document.ContentEnd);
                    tr.Load(stream, System.Windows.DataFormats.Rtf);
                }
            }
            catch
            {
                MessageBox.Show("Unable to retrieve copyright info.");
            }
        }
    }
}
