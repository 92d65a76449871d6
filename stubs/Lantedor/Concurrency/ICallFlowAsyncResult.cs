// Stand-in for the framework's call flows (the framework assembly is not here): the result of Callflow.BeginInvoke.
using System;

namespace Lantedor.Concurrency
{
    public interface ICallFlowAsyncResult : IAsyncResult
    {
        /// <summary>
        /// Waits for the flow's end, then returns its result or throws what it threw.
        /// </summary>
        object EndExecute();
    }
}
