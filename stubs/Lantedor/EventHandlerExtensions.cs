// Stand-in for the framework's event helpers (the framework assembly is not here): raise an event whether or not anyone listens.
using System;
using Lantedor.Diagnostics.Logging;

namespace Lantedor
{
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Calls the listeners of the event, if any.
        /// </summary>
        public static void Fire<T>(this EventHandler<T> handler, object sender, T e)
        {
            handler?.Invoke(sender, e);
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
        {
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// Calls each listener in turn; an exception of one listener is logged and the others are still called.
        /// </summary>
        public static void RaiseWithExceptionHandling<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler == null)
            {
                return;
            }
            foreach (EventHandler<T> listener in handler.GetInvocationList())
            {
                try
                {
                    listener(sender, e);
                }
                catch (Exception ex)
                {
                    GlobalLogManager.GetClassLogger(typeof(EventHandlerExtensions)).TraceWarning(ex, "A listener of {0} failed", typeof(T).Name);
                }
            }
        }
    }
}
