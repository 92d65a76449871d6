// Stand-in for the framework's task helpers (the framework assembly is not here): what awaiting TaskEx.SwitchToThread
// gives, the rest of the method run on a dispatcher's thread.
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Lantedor.Threading.Tasks
{
    public struct DispatcherSwitch : INotifyCompletion
    {
        readonly Dispatcher m_dispatcher;

        public DispatcherSwitch(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        public bool IsCompleted => m_dispatcher.CheckAccess();

        public DispatcherSwitch GetAwaiter()
        {
            return this;
        }

        public void OnCompleted(Action continuation)
        {
            m_dispatcher.BeginInvoke(continuation);
        }

        public void GetResult()
        {
        }
    }
}
