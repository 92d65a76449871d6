// Stand-in for the platform's embedded web browser (the browser engine is not here): tells of a request of the browser.
using System;

namespace Lantedor.Platform.WebBrowser
{
    public class WebBrowserRequestEventArgs : EventArgs
    {
        public WebBrowserRequestEventArgs(WebBrowserRequest request)
        {
            Request = request;
        }

        public WebBrowserRequest Request { get; }
    }
}
