// Stand-in for the framework's call flows (the framework assembly is not here): a continuation that a waiting flow can
// also leave when a cancellation token is cancelled.
using System;
using System.Threading;

namespace Lantedor.Concurrency
{
    public abstract class ContinuationBase : IContinuation
    {
        public abstract void Continue(Action resume);

        /// <summary>
        /// Goes on when this continuation goes on or when the token is cancelled, whichever comes first.
        /// </summary>
        public IContinuation WithCancellation(CancellationToken cancellationToken)
        {
            return new CancellableContinuation(this, cancellationToken);
        }

        private sealed class CancellableContinuation : IContinuation
        {
            private readonly IContinuation m_inner;
            private readonly CancellationToken m_cancellationToken;

            public CancellableContinuation(IContinuation inner, CancellationToken cancellationToken)
            {
                m_inner = inner;
                m_cancellationToken = cancellationToken;
            }

            public void Continue(Action resume)
            {
                int resumed = 0;
                CancellationTokenRegistration registration = default(CancellationTokenRegistration);
                Action once = () =>
                {
                    if (Interlocked.Exchange(ref resumed, 1) == 0)
                    {
                        resume();
                    }
                };
                m_inner.Continue(() =>
                {
                    registration.Dispose();
                    once();
                });
                if (resumed == 0 && m_cancellationToken.CanBeCanceled)
                {
                    registration = m_cancellationToken.Register(once);
                }
            }
        }
    }
}
