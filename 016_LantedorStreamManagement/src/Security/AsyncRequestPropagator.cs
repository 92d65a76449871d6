using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Listen to event subscibers that will be initiated later.
    /// </summary>
    /// <typeparam name="T">The type for the argument to be passed to the event handler.</typeparam>
    public class AsyncRequestPropagator<T>
    {
        private readonly List<WeakReference<IAsyncRequestCallback<T>>> m_requestedEventHandlers = new List<WeakReference<IAsyncRequestCallback<T>>>();

        /// <summary>
        /// Register a new event hanlder.
        /// </summary>
        /// <param name="callback">A callback pertaining to the event hanlder.</param>
        public void Register(IAsyncRequestCallback<T> callback)
        {
            lock (m_requestedEventHandlers)
            {
                m_requestedEventHandlers.Add(new WeakReference<IAsyncRequestCallback<T>>(callback));
            }
        }
        /// <summary>
        /// Unregister an event handler.
        /// </summary>
        /// <param name="callback">A callback pertaining to the event hanlder.</param>
        public void Unregister(IAsyncRequestCallback<T> callback)
        {
            lock (m_requestedEventHandlers)
            {
                // The handler reference could have been trimmed due to it not being referenced anymore and it belongs to a disposed object.
                m_requestedEventHandlers.RemoveAll(handlerReference =>
                {
                    IAsyncRequestCallback<T> iface;
                    return handlerReference.TryGetTarget(out iface) && iface.Equals(callback);
                });
            }
        }

        /// <summary>
        /// Sends an asynchronous request event to the event handlers.
        /// </summary>
        /// <param name="args">The arguments to be passed to the event handler.</param>
        /// <returns>Async Task.</returns>
        public async Task SendRequestAsync(T args)
        {
            List<Task> tasks;
            lock (m_requestedEventHandlers)
            {
                tasks = m_requestedEventHandlers
                    .Select(handlerReference =>
                    {
                        IAsyncRequestCallback<T> iface;
                        if (!handlerReference.TryGetTarget(out iface))
                            return null;
                        return iface;
                    })
                    .Where(iface => iface != null)
                    .Select(iface => iface.PropagateRequest(args))
                    .ToList();
            }

            await Task.WhenAll(tasks);
        }
    }
}
