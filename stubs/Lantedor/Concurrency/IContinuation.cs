// Stand-in for the framework's call flows (the framework assembly is not here): what a call flow yields to wait on.
// The flow's runner hands it the step that goes on with the flow; the continuation calls it, once, when the flow may go
// on (at once, later, or on another thread).
using System;

namespace Lantedor.Concurrency
{
    public interface IContinuation
    {
        void Continue(Action resume);
    }
}
