// Stand-in for the framework's call flows (the framework assembly is not here): goes on with the flow on a dispatcher's thread.
using System;
using System.Windows.Threading;

namespace Lantedor.Concurrency
{
    public sealed class DispatcherContinuation : IContinuation
    {
        private readonly Dispatcher m_dispatcher;

        private DispatcherContinuation(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        public static DispatcherContinuation Switch(Dispatcher dispatcher)
        {
            return new DispatcherContinuation(dispatcher);
        }

        public void Continue(Action resume)
        {
            if (m_dispatcher.CheckAccess())
            {
                resume();
            }
            else
            {
                m_dispatcher.BeginInvoke(resume);
            }
        }
    }
}
