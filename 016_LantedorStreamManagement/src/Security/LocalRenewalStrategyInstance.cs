using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.DataModel.Claims;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// This is used for the case when the resource is up on the local host.
    /// This is uses an encrypted token.
    /// </summary>
    internal class LocalRenewalStrategyInstance : ITokenRenewalStrategy
    {
        private readonly ILogger Logger;
        private Guid m_agentId;
        private Guid m_entityId;
        private bool m_isDisposed = false;
        private X509Certificate2 m_certificate;
        private SecurityTokenResult m_token;

        public TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// For when we are making the LocalRenewalStrategy on the stream source side, we need to pass in the guid of the stream (App or CameraUnit)
        /// and the guid of the Agent as both.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="agentId"></param>
        /// <param name="serverCertificate"></param>
        public LocalRenewalStrategyInstance(Guid entity, Guid agentId, X509Certificate2 serverCertificate)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_entityId = entity;
            m_agentId = agentId;
            m_certificate = serverCertificate;
            Logger.Assert(serverCertificate != null, " LocalRenewalStrategy received a null Server Certificate");
        }

        public void Dispose()
        {
            if (!m_isDisposed)
            {
                Logger.Dispose();
                m_isDisposed = true;
            }
        }
        public async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
            {
                SecurityTokenResult result = await Task.Run(() =>
                {
                    DateTime expirationTime;
                    string tokenString = MediaRedirectorToken.IssueToken(m_certificate, m_agentId, m_entityId, m_certificate, m_agentId, out expirationTime);

                    return new SecurityTokenResult(tokenString, expirationTime);
                });

                if (result != null)
                {
                    m_token = result;
                }
            }
            return m_token;
        }

        public Task<SecurityTokenResult> AcquireTokenAsync(string newToken)
        {
            throw new NotImplementedException();
        }

        public Task ResetAsync()
        {
            m_token = null;
            return TaskEx.CompletedTask;
        }
        private bool CheckExpiredToken()
        {
            if (m_token.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }
            return true;
        }
        private bool CheckExpiringToken()
        {
            if ((m_token.ValidUntil - DateTime.UtcNow) >= RenewalThreshold)
            {
                return false;
            }
            return true;
        }
        private bool CheckNullToken()
        {
            if (m_token != null)
            {
                return false;
            }
            return true;
        }
        public string Token => m_token?.TokenString;
    }
}
