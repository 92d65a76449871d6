/*
 * Stores what a stream token renewal needs: stream URL, original token, expiry, and the server and
 * client certificates. Each Create call passes these values to a new renewal strategy instance.
 */
namespace Lantedor.StreamManagement.Security
{
    using Lantedor.VideoSurveillance.DataModel.Claims;
    using System;

    public class MediaRouterRenewalStrategy : ITokenRenewalStrategyFactory
    {
        public string StreamUrl { get; }

        public string OriginalToken { get; }

        public DateTime ValidUntil { get; }

        public string ServerCertificate { get; }

        public string ClientCertificate { get; }

        public MediaRouterRenewalStrategy(string streamUrl, string originalToken, DateTime validUntil, string serverCertificate, string clientCertificate)
        {
            this.StreamUrl = streamUrl;
            this.OriginalToken = originalToken;
            this.ValidUntil = validUntil;
            this.ServerCertificate = serverCertificate;
            this.ClientCertificate = clientCertificate;
        }

        /// <summary>
        /// Returns a new instance on every call, built from the same stored values. The factory
        /// itself never changes after construction.
        /// </summary>
        public ITokenRenewalStrategy Create()
        {
            return new MediaRouterRenewalStrategyInstance(StreamUrl, OriginalToken, ValidUntil, ServerCertificate, ClientCertificate);
        }
    }
}
