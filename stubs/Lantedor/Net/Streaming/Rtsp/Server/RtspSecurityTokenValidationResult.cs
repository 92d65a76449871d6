// Stand-in for the RTSP/RTP streaming library (not available here): what checking a request's security token gave.
using System;
using System.Security.Claims;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    public sealed class RtspSecurityTokenValidationResult
    {
        private RtspSecurityTokenValidationResult(string error, SecurityToken userToken, ClaimsIdentity userIdentity, Type descriptorType, Guid serverId)
        {
            Error = error;
            UserToken = userToken;
            UserIdentity = userIdentity;
            DescriptorType = descriptorType;
            ServerId = serverId;
        }

        public bool Success => Error == null;

        public string Error { get; }

        public SecurityToken UserToken { get; }

        public ClaimsIdentity UserIdentity { get; }

        /// <summary>
        /// The kind of token that was accepted.
        /// </summary>
        public Type DescriptorType { get; }

        /// <summary>
        /// The server the token names (source or redirector server), or Guid.Empty.
        /// </summary>
        public Guid ServerId { get; }

        public static RtspSecurityTokenValidationResult FromError(string error)
        {
            return new RtspSecurityTokenValidationResult(error ?? "Unknown error", null, null, null, Guid.Empty);
        }

        public static RtspSecurityTokenValidationResult FromError(Exception exception)
        {
            return FromError(exception.Message);
        }

        public static RtspSecurityTokenValidationResult CreateSuccess(SecurityToken userToken, ClaimsIdentity userIdentity, Type descriptorType, Guid serverId)
        {
            return new RtspSecurityTokenValidationResult(null, userToken, userIdentity, descriptorType, serverId);
        }
    }
}
