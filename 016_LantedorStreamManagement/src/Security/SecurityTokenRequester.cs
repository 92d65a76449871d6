/*
 * Tracks pending token requests by a per-request context Guid and completes each one
 * asynchronously. BeginSecurityTokenRequest registers an AsyncResult and raises
 * SecurityTokenRequested while the role is marked running; otherwise it completes the request at
 * once with no result. SetSecurityToken later completes and removes the matching entry, and
 * SetRoleRunning(false) completes every pending entry with null. One lock guards both the running
 * flag and the table, so no request can be added after the role is marked down and then be left
 * waiting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lantedor.Diagnostics.Logging;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Security
{
    [ExcludeFromCodeCoverage]
    public class SecurityTokenRequester : IDisposable
    {
        #region Instance Fields

        private object m_lock = new object();
        private bool m_isRoleRunning;

        /// <summary>
        /// Maps each request's context to its waiting AsyncResult; entries leave only when
        /// SetSecurityToken or SetRoleRunning(false) completes them.
        /// </summary>
        private Dictionary<Guid, AsyncResult<SecurityTokenResult>> m_requests = new Dictionary<Guid, AsyncResult<SecurityTokenResult>>();

        private bool m_isDisposed;

        #endregion

        #region Properties

        public Guid AgentId { get; set; }

        private ILogger Logger { get; set; }

        #endregion

        #region Constructors

        public SecurityTokenRequester(Guid agentId)
        {
            Logger  = GlobalLogManager.CreateInstanceLogger(this, agentId.ToString("B"));

            AgentId = agentId;
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeat calls no-ops; the logger is released only on the Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    Logger.Dispose();
                    Logger = null;
                }
                m_isDisposed = true;
            }
        }

        #endregion

        #region Events

        public event EventHandler<SecurityTokenRequestEventArgs> SecurityTokenRequested;

        #endregion

        #region Methods

        public IAsyncResult BeginSecurityTokenRequest(Guid entity, AsyncCallback callback, object state)
        {
            AsyncResult<SecurityTokenResult> asyncResult = new AsyncResult<SecurityTokenResult>(callback, state);
            lock (m_lock)
            {
                if (m_isRoleRunning)
                {
                    SecurityTokenRequestEventArgs request = new SecurityTokenRequestEventArgs(AgentId, entity);
                    // The Context is the key the role must pass back to SetSecurityToken;
                    // Dictionary.Add throws if that key is already pending.
                    m_requests.Add(request.Context, asyncResult);
                    Logger.TraceInformation("Request token for entity {0} context={1}", entity.ToString("B"), request.Context.ToString("B"));

                    // Raising after Add and inside the lock means a reply sent from a handler
                    // finds its entry already registered.
                    SecurityTokenRequested.Raise(this, request);
                }
                else
                {
                    Logger.TraceInformation("No token for entity {0}. Role is down", entity.ToString("B"));
                    // Completing with null lets EndSecurityTokenRequest return no token instead of
                    // the caller waiting.
                    asyncResult.Complete(null);
                }
            }
            return asyncResult;
        }

        public SecurityTokenResult EndSecurityTokenRequest(IAsyncResult result)
        {
            // Only results created by BeginSecurityTokenRequest pass this cast; any other
            // IAsyncResult throws.
            AsyncResult<SecurityTokenResult> asyncResult = result as AsyncResult<SecurityTokenResult>;
            if (asyncResult == null)
                throw new Exception("Invalid IAsyncResult");

            return asyncResult.EndInvoke();
        }

        public void SetRoleRunning(bool isRunning)
        {
            lock (m_lock)
            {
                Logger.TraceInformation("Set role running to {0}", isRunning);
                m_isRoleRunning = isRunning;
                // No token will arrive once the role stops, so every waiter is released with a
                // null result; starting the role leaves the table untouched.
                if (isRunning == false)
                {
                    foreach (AsyncResult<SecurityTokenResult> request in m_requests.Values)
                    {
                        request.Complete(null);
                    }
                    // Clearing after the loop avoids changing the dictionary while it is being
                    // enumerated.
                    m_requests.Clear();
                }
            }
        }

        public void SetSecurityToken(String token, DateTime tokenValidity, Guid context)
        {
            lock (m_lock)
            {
                if (m_requests.ContainsKey(context))
                {
                    Logger.TraceInformation("Receive token for context={0} validity={1}", context.ToString("B"), tokenValidity.ToLogTime());

                    AsyncResult<SecurityTokenResult> asyncResult = m_requests[context];
                    // A null or empty token completes the request with a null result, as when the
                    // role is down.
                    SecurityTokenResult tokenInfo = !string.IsNullOrEmpty(token) ? new SecurityTokenResult(token, tokenValidity) : null;
                    asyncResult.Complete(tokenInfo);
                    m_requests.Remove(context);
                }
                else
                {
                    // Replies for contexts already released, such as after SetRoleRunning(false),
                    // are ignored.
                    Logger.TraceInformation("No request for context={0}", context.ToString("B"));
                }
            }
        }
        #endregion
    }
}
