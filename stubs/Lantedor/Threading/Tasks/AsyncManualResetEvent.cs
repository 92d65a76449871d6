// Stand-in for the framework's task helpers (the framework assembly is not here): an event that tasks wait for without
// blocking a thread; once set, it stays set (every wait completes at once) until reset.
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Threading.Tasks
{
    public sealed class AsyncManualResetEvent
    {
        private readonly object m_lock = new object();
        private TaskCompletionSource<bool> m_signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public AsyncManualResetEvent(bool isSet)
        {
            if (isSet)
            {
                m_signal.SetResult(true);
            }
        }

        public void Set()
        {
            lock (m_lock)
            {
                m_signal.TrySetResult(true);
            }
        }

        public void Reset()
        {
            lock (m_lock)
            {
                if (m_signal.Task.IsCompleted)
                {
                    m_signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }
        }

        /// <summary>
        /// Completes once the event is set; canceled (OperationCanceledException) when the token is first.
        /// </summary>
        public Task WaitAsync(CancellationToken cancellationToken)
        {
            Task signal;
            lock (m_lock)
            {
                signal = m_signal.Task;
            }
            if (signal.IsCompleted || !cancellationToken.CanBeCanceled)
            {
                return signal;
            }
            var canceled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            CancellationTokenRegistration registration = cancellationToken.Register(() => canceled.TrySetCanceled(cancellationToken));
            return Task.WhenAny(signal, canceled.Task).Unwrap().ContinueWith(t =>
            {
                registration.Dispose();
                return t;
            }, TaskScheduler.Default).Unwrap();
        }
    }
}
