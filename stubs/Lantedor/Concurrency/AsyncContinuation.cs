// Stand-in for the framework's call flows (the framework assembly is not here): waits for an asynchronous call, whose
// callback is this continuation's Callback; the call's IAsyncResult is then in CallbackValue.
using System;

namespace Lantedor.Concurrency
{
    public sealed class AsyncContinuation : IContinuation
    {
        private readonly object m_lock = new object();
        private Action m_resume;
        private bool m_isCalledBack;

        public AsyncContinuation()
        {
            Callback = OnCallback;
        }

        public AsyncCallback Callback { get; }

        public IAsyncResult CallbackValue { get; private set; }

        public void Continue(Action resume)
        {
            lock (m_lock)
            {
                if (!m_isCalledBack)
                {
                    m_resume = resume;
                    return;
                }
            }
            resume();
        }

        private void OnCallback(IAsyncResult ar)
        {
            Action resume;
            lock (m_lock)
            {
                CallbackValue = ar;
                m_isCalledBack = true;
                resume = m_resume;
                m_resume = null;
            }
            resume?.Invoke();
        }
    }
}
