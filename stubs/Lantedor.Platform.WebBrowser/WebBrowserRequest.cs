// Stand-in for the platform's embedded web browser (the browser engine is not here): a request of the page the browser
// shows, and the content it got back (null when none came).
using System;

namespace Lantedor.Platform.WebBrowser
{
    public class WebBrowserRequest
    {
        public WebBrowserRequest(Uri requestUri, object content)
        {
            RequestUri = requestUri;
            Content = content;
        }

        public Uri RequestUri { get; }

        public object Content { get; }
    }
}
