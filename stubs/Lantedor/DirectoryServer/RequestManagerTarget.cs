// Stand-in for the directory client (the directory server is not rebuilt here): answers the request manager's members.
// The roles and applications that requests go to run on the system's servers, which are not here: a request to an
// entity of the in-process directory fails as unreachable, a request to anything else as unknown, and the caller gets
// that failure from EndSendRequest.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.DirectoryServer
{
    public sealed class RequestManagerTarget
    {
        readonly DirectoryClient m_client;

        public RequestManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public IAsyncResult BeginSendRequest(Guid recipient, object request, AsyncCallback callback, object state)
        {
            var asyncResult = new AsyncResult(callback, state);
            Exception failure;
            if (!m_client.IsLoggedOn)
            {
                failure = new InvalidOperationException("The request cannot be sent: the client is not logged on.");
            }
            else if (m_client.Directory.Find(recipient) == null)
            {
                failure = new ArgumentException("The recipient " + recipient + " of the request is not an entity of the system.", nameof(recipient));
            }
            else
            {
                failure = new TimeoutException("The recipient " + m_client.Directory.Find(recipient).Name + " does not answer: it does not run on this machine.");
            }
            asyncResult.Complete(failure, true);
            return asyncResult;
        }

        public T EndSendRequest<T>(IAsyncResult asyncResult)
        {
            return (T)((AsyncResult)asyncResult).EndInvoke();
        }
    }
}
