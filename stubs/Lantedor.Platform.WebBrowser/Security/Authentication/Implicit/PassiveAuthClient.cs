// Stand-in for the platform's passive (implicit) sign-in client (the identity provider and its protocol are not here):
// shows the identity provider's page in the browser and waits for the browser to be sent on with the token the provider
// issued in the address (access_token, id_token or wresult): the sign-in succeeds with that token, fails when the
// browser reports an error, and is canceled with the token.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Platform.WebBrowser;
using Lantedor.Platform.WebBrowser.Wpf;

namespace Lantedor.Platform.Security.Authentication.Implicit
{
    public class PassiveAuthClient
    {
        private static readonly string[] s_tokenParameters = { "access_token=", "id_token=", "wresult=" };
        private readonly WpfWebBrowserControl m_browser;

        public PassiveAuthClient(WpfWebBrowserControl browser, EndPoint roleEndPoint)
        {
            m_browser = browser ?? throw new ArgumentNullException(nameof(browser));
        }

        /// <summary>
        /// Raised when the identity provider's page (the domain signed in to) is shown.
        /// </summary>
        public event EventHandler<EventArgs<Uri>> InitialPageLoaded;

        public Task<SignInResult> TrySignInAsync(Uri domain, CancellationToken cancellationToken)
        {
            if (domain == null)
            {
                return Task.FromResult(new SignInResult(AuthResult.Failed, null));
            }

            var signIn = new TaskCompletionSource<SignInResult>();
            EventHandler<WebBrowserRequestEventArgs> started = null;
            EventHandler<WebBrowserRequestEventArgs> finished = null;
            EventHandler<WebBrowserRequestEventArgs> failed = null;
            CancellationTokenRegistration registration = default(CancellationTokenRegistration);
            Action end = () =>
            {
                m_browser.RequestStarted -= started;
                m_browser.RequestFinished -= finished;
                m_browser.RequestError -= failed;
                m_browser.UntrustedCertificate -= failed;
                registration.Dispose();
            };
            started = (sender, e) =>
            {
                string token = FindToken(e.Request.RequestUri);
                if (token != null && signIn.TrySetResult(new SignInResult(AuthResult.Success, token)))
                {
                    end();
                }
            };
            finished = (sender, e) =>
            {
                if (e.Request.RequestUri == domain)
                {
                    InitialPageLoaded?.Invoke(this, new EventArgs<Uri>(domain));
                }
                started(sender, e);
            };
            failed = (sender, e) =>
            {
                if (signIn.TrySetResult(new SignInResult(AuthResult.Failed, null)))
                {
                    end();
                }
            };
            m_browser.RequestStarted += started;
            m_browser.RequestFinished += finished;
            m_browser.RequestError += failed;
            m_browser.UntrustedCertificate += failed;
            registration = cancellationToken.Register(() =>
            {
                if (signIn.TrySetCanceled(cancellationToken))
                {
                    m_browser.Dispatcher.BeginInvoke(end);
                }
            });
            m_browser.Navigate(domain);
            return signIn.Task;
        }

        private static string FindToken(Uri address)
        {
            if (address == null)
            {
                return null;
            }
            foreach (string part in (address.Fragment.TrimStart('#') + "&" + address.Query.TrimStart('?')).Split('&'))
            {
                foreach (string parameter in s_tokenParameters)
                {
                    if (part.StartsWith(parameter, StringComparison.OrdinalIgnoreCase) && part.Length > parameter.Length)
                    {
                        return Uri.UnescapeDataString(part.Substring(parameter.Length));
                    }
                }
            }
            return null;
        }
    }
}
