using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Client;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Threading.Tasks;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Represents a Media Router renewal strategy that request for a new token using m_rtspClient
    /// </summary>
    internal class MediaRouterRenewalStrategyInstance : ITokenRenewalStrategy
    {
        #region private declaration
        /// <summary>
        /// Holds the private instance logger object
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Holds the security token
        /// </summary>
        private SecurityTokenResult m_token;

        /// <summary>
        /// Holds the RTSP Client
        /// </summary>
        private readonly RtspClient m_rtspClient;

        /// <summary>
        /// Holds the stream url
        /// </summary>
        private readonly string m_streamUrl;

        /// <summary>
        /// Holds the boolean that is true when the Dispose method has been called.
        /// </summary>
        private bool m_isDisposed;
        #endregion

        #region properties 
        /// <summary>
        /// Gets and sets the renewal threshold
        /// </summary>
        public TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// Gets the secured token
        /// </summary>
        public string Token => m_token.TokenString;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaRouterRenewalStrategyInstance"/> class with the specified security token and stream url
        /// </summary>
        /// <param name="streamUrl">The stream url</param>
        /// <param name="originalToken">The security token</param>
        /// <param name="validUntil">The date and time until which the token is valid</param>
        /// <param name="serverCertificate">The server certificte thumsbprint</param> 
        /// <param name="clientCertificate">The client certificte thumsbprint</param>
        public MediaRouterRenewalStrategyInstance(string streamUrl, string originalToken, DateTime validUntil, string serverCertificate, string clientCertificate)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_streamUrl = streamUrl;
            m_token = new SecurityTokenResult(originalToken, validUntil);
            m_rtspClient = new RtspClient("SecurityTokenRequester");
            m_rtspClient.ServerCertificate = serverCertificate;
            m_rtspClient.ClientCertificate = clientCertificate;

            Logger.Assert(serverCertificate != null, $" MediaRouterRenewalStrategy received a null Server Certificate");
        }



        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                m_rtspClient.Dispose();
                ((IDisposable)Logger).Dispose();
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Acquires a new token from Media Router using <see cref="RtspClient.BeginGetParam(RtspUrl, string, string, string, IEnumerable{RtspHeaderField}, AsyncCallback, object)"/>
        /// </summary>
        /// <returns>A new token result</returns>
        public async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            if (CheckExpiredToken() || CheckExpiringToken())
            {
                return await AcquireTokenAsync(m_token.TokenString);
            }
            // Return current token if already set.
            return m_token;
        }

        /// <summary>
        /// Acquires a new token from Media Router using <see cref="RtspClient.BeginGetParam(RtspUrl, string, string, string, IEnumerable{RtspHeaderField}, AsyncCallback, object)"/>
        /// </summary>
        /// <param name="newToken">The new token to exchange</param>
        /// <returns>A new token result</returns>
        public async Task<SecurityTokenResult> AcquireTokenAsync(string newToken)
        {
            if (string.IsNullOrEmpty(newToken))
            {
                Logger.Info?.Trace(new TraceEntry($"Invalid {nameof(newToken)}: string is {(newToken == null ? "null" : "empty")}...")
                    .SetDetailedMessage($"m_token error is {m_token.ErrorDescription}"));
                return m_token;
            }

            if (CheckExpiredToken() || CheckExpiringToken())
            {
                var headers = new List<RtspHeaderField>();
                headers.Add(new RtspHeaderSecurityToken(newToken));

                try
                {
                var responseTask = Task<RtspRequestStatus>.Factory.FromAsync(
                    m_rtspClient.BeginGetParam(RtspUrl.Parse(m_streamUrl), string.Empty, "text/plain", "SecurityToken", headers, null, null), m_rtspClient.EndGetParam);

                var response = await responseTask;
                if (response.IsSuccess)
                {
                    string newStringToken = string.Empty;
                    DateTime validUntil = DateTime.MaxValue;

                    var redirect = response.Response.Header.GetHeaderField("X-SecurityToken") as RtspHeaderSecurityToken;
                    if (redirect != null)
                    {
                        newStringToken = redirect.ValueDecoded;
                    }

                    var validity = response.Response.Header.GetHeaderField("X-SecurityTokenValidity") as RtspHeaderSecurityTokenValidity;
                    if (validity != null)
                    {
                        validUntil = validity.ValidUntil;
                    }

                    m_token = new SecurityTokenResult(newStringToken, validUntil);
                }

                }
                finally
                {
                    m_rtspClient.Disconnect();
                }
            }
            // Return current token if already set.
            return m_token;
        }

        /// <summary>
        /// Does nothing; the cached token is kept.
        /// </summary>
        public Task ResetAsync()
        {
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Checks if the token is expired
        /// </summary>
        /// <returns>true if the token is expired</returns>
        private bool CheckExpiredToken()
        {
            if (m_token?.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the token is expiring
        /// </summary>
        /// <returns>true if the token is expiring</returns>
        private bool CheckExpiringToken()
        {
            if ((m_token?.ValidUntil - DateTime.UtcNow) >= RenewalThreshold)
            {
                return false;
            }

            return true;
        }
    }
}
