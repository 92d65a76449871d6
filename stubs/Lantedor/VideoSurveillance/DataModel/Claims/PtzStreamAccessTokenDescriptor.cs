// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the token of a PTZ stream.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public class PtzStreamAccessTokenDescriptor : IGlobalAccessTokenDescriptor
    {
        public const string AudienceUri = "lantedor://PtzAggregateStream/";

        public IEnumerable<Claim> Claims => new Claim[0];

        public string Audience => AudienceUri;

        public static void SetupSecurityTokenHandlerConfig(SecurityTokenHandlerConfigBuilder builder)
        {
            builder.Register(AudienceUri);
        }
    }
}
