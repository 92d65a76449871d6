// Stand-in for the framework's dispatcher helpers (the framework assembly is not here): runs an action on the
// dispatcher's thread, at once when already on it.
using System;
using System.Windows.Threading;

namespace Lantedor.Synergis.Windows
{
    public static class DispatcherExtensions
    {
        public static void SafeInvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
