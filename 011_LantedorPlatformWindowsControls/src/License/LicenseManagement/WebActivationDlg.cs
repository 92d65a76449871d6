using System;
using System.Diagnostics;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.License.LicenseManagement
{
    /// <summary>
    /// Activates the licence through the maker's activation web page: the page, opened in the browser with the validation
    /// key, gives the licence, which the user pastes here and which is checked as a manual activation is.
    /// </summary>
    public class WebActivationDlg : ManualActivationDlg
    {
        private readonly string m_validationKey;
        private readonly string m_webActivationUrl;

        public WebActivationDlg(ILicenseService service, string validationKey, string webActivationUrl)
            : base(service)
        {
            m_validationKey = validationKey;
            m_webActivationUrl = webActivationUrl;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            if (string.IsNullOrEmpty(m_webActivationUrl))
            {
                return;
            }
            try
            {
                string separator = m_webActivationUrl.IndexOf('?') < 0 ? "?" : "&";
                Process.Start(m_webActivationUrl + separator + "validationKey=" + Uri.EscapeDataString(m_validationKey ?? string.Empty));
            }
            catch (Exception ex)
            {
                EmoMessageBox.ShowException(ex);
            }
        }
    }
}
