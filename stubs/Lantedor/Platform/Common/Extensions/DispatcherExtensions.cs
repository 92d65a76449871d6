// Stand-in for the platform's dispatcher helpers (the framework assembly is not here): queues work on a dispatcher
// unless it is shutting down, so late callbacks of a closing window do nothing.
using System;
using System.Windows.Threading;

namespace Lantedor.Platform.Common.Extensions
{
    public static class DispatcherExtensions
    {
        public static DispatcherOperation SafeBeginInvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || action == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return null;
            }
            return dispatcher.BeginInvoke(action);
        }
    }
}
