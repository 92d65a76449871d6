// Stand-in for the framework's worker thread contract (the framework assembly is not here): work items run one at a time, in order.
using System;

namespace Lantedor
{
    public interface IBasicWorkerThread
    {
        /// <summary>
        /// Queues the work and returns at once.
        /// </summary>
        void Push(Action action);

        /// <summary>
        /// Queues the work and returns when it has run.
        /// </summary>
        void PushAndBlock(Action action);
    }
}
