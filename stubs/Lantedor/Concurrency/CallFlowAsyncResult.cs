// Stand-in for the framework's call flows (the framework assembly is not here): the result of Callflow.BeginInvoke.
using System;

namespace Lantedor.Concurrency
{
    public sealed class CallFlowAsyncResult : AsyncResult, ICallFlowAsyncResult
    {
        public CallFlowAsyncResult(AsyncCallback callback, object state)
            : base(callback, state)
        {
        }

        public object EndExecute()
        {
            return EndInvoke();
        }
    }
}
