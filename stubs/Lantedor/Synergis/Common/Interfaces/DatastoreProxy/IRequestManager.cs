// Stand-in for the directory client (the framework assembly is not here; the directory server is not rebuilt): sends a
// request to a role or application of the system and gives its answer.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IRequestManager
    {
        /// <summary>
        /// Sends <paramref name="request"/> to <paramref name="recipient"/>; <see cref="EndSendRequest{T}"/> gives the answer.
        /// </summary>
        IAsyncResult BeginSendRequest(Guid recipient, object request, AsyncCallback callback, object state);

        /// <summary>
        /// The answer to the request, or the exception that the recipient met or that kept the request from it.
        /// </summary>
        T EndSendRequest<T>(IAsyncResult asyncResult);
    }
}
