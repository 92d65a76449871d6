/*
 * Fills a session's user name, id and viewing level from the security token of the session's RTSP
 * request, using the validator's full ValidateSecurityToken path so that audience and privilege
 * checks apply. It returns false and leaves the session unchanged when the validator is null, the
 * message is not an RtspRequest or validation fails.
 */
namespace Lantedor.StreamManagement.Security
{
    using System;
    using System.Linq;
    using Lantedor.Net.Streaming.Rtsp;
    using Lantedor.Net.Streaming.Rtsp.Server;
    using Lantedor.StreamManagement.Admittance;
    using Lantedor.VideoSurveillance.DataModel.Claims;

    /// <summary>
    /// Extension methods for the security token validator.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Update a session with information from the security token.
        /// </summary>
        public static bool UpdateSessionFromSecurityToken(this IRtspSecurityTokenValidator tokenValidator, Session session)
        {
            if (tokenValidator == null)
            {
                return false;
            }

            // The null-conditional chain makes a null session, null args or a non-request message
            // all end in false.
            var request = session?.Args?.Message as RtspRequest;
            if (request == null)
            {
                return false;
            }

            RtspSecurityTokenValidationResult result = tokenValidator.ValidateSecurityToken(request);
            if (!result.Success)
            {
                return false;
            }

            string userName;
            // Missing claims fall back to "<Unknown>", Guid.Empty and 0, so all three fields are
            // always set before true is returned.
            session.UserName = MediaAccessTokenDescriptor.Username.TryGetValue(result.UserIdentity, out userName) ? userName : "<Unknown>";

            Guid userId;
            session.UserId = MediaAccessTokenDescriptor.UserEntityId.TryGetValue(result.UserIdentity, out userId) ? userId : Guid.Empty;

            byte viewLevel;
            session.ViewLevel = MediaAccessTokenDescriptor.ViewingLevel.TryGetValue(result.UserIdentity, out viewLevel) ? viewLevel : (byte)0;

            return true;
        }
    }
}
