// Stand-in for the framework's call flows (the framework assembly is not here): yielded to end a call flow with its result.
using System;

namespace Lantedor.Concurrency
{
    public sealed class CallFlowReturn : IContinuation
    {
        public CallFlowReturn()
        {
        }

        public CallFlowReturn(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public void Continue(Action resume)
        {
            throw new InvalidOperationException("A call flow ends at its CallFlowReturn; the runner does not go on from it.");
        }
    }
}
