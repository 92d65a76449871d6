// Stand-in for the platform's embedded web browser (the browser engine is not here): a WPF control that shows pages
// with the WPF web browser (Internet Explorer's engine) and tells of each request it starts and finishes. That engine
// shows its own page for a failed request or an untrusted certificate and reports neither: RequestError and
// UntrustedCertificate are never raised here.
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Lantedor.Platform.WebBrowser.Wpf
{
    public class WpfWebBrowserControl : ContentControl
    {
        private readonly System.Windows.Controls.WebBrowser m_browser = new System.Windows.Controls.WebBrowser();

        public WpfWebBrowserControl()
        {
            Content = m_browser;
            Cookies = new WebBrowserCookies();
            m_browser.Navigating += OnNavigating;
            m_browser.LoadCompleted += OnLoadCompleted;
        }

        public WebBrowserCookies Cookies { get; }

        public event EventHandler<WebBrowserRequestEventArgs> RequestStarted;

        public event EventHandler<WebBrowserRequestEventArgs> RequestFinished;

        public event EventHandler<WebBrowserRequestEventArgs> RequestError;

        /// <summary>
        /// Raised when the page's server presents a certificate that is not trusted.
        /// </summary>
        public event EventHandler<WebBrowserRequestEventArgs> UntrustedCertificate;

        public void Navigate(Uri address)
        {
            m_browser.Navigate(address);
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            RequestStarted?.Invoke(this, new WebBrowserRequestEventArgs(new WebBrowserRequest(e.Uri, null)));
        }

        private void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            RequestFinished?.Invoke(this, new WebBrowserRequestEventArgs(new WebBrowserRequest(e.Uri, e.Content)));
        }
    }
}
