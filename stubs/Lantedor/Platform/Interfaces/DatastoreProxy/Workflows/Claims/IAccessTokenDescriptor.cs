// Stand-in for the directory client's token workflow (the directory server is not rebuilt): what a token is asked for:
// its audience and the claims the descriptor brings.
using System.Collections.Generic;
using System.Security.Claims;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public interface IAccessTokenDescriptor
    {
        string Audience { get; }

        IEnumerable<Claim> Claims { get; }
    }
}
