// Stand-in for the directory client's token workflow (the directory server is not rebuilt): issues access tokens.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public interface ISecurityTokenManager
    {
        Task<AccessTokenResult> GetAccessTokenAsync(IGlobalAccessTokenDescriptor descriptor);

        Task<AccessTokensResult> GetAccessTokensAsync(IAccessTokenDescriptor<Guid> descriptor, IEnumerable<Guid> entities);
    }
}
