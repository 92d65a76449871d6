// Stand-in for the framework's call flows (the framework assembly is not here): dispatcher.Switch() in a call flow.
using System.Windows.Threading;

namespace Lantedor.Concurrency
{
    public static class DispatcherExtensions
    {
        public static DispatcherContinuation Switch(this Dispatcher dispatcher)
        {
            return DispatcherContinuation.Switch(dispatcher);
        }
    }
}
