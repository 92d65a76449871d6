// Stand-in for the directory client's token workflow (the directory server is not rebuilt): the tokens issued for several inputs.
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public sealed class AccessTokensResult
    {
        public AccessTokensResult(IEnumerable<AccessTokenResult> results)
        {
            Results = new List<AccessTokenResult>(results);
        }

        public IList<AccessTokenResult> Results { get; }
    }
}
