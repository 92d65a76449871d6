// Stand-in for the framework's asynchronous result (the framework assembly is not here): an AsyncResult whose value is a T.
using System;

namespace Lantedor
{
    public class AsyncResult<T> : AsyncResult
    {
        public AsyncResult(AsyncCallback callback, object state)
            : base(callback, state)
        {
        }

        /// <summary>
        /// Waits for the operation, then returns its value or throws its exception.
        /// </summary>
        public new T EndInvoke()
        {
            object result = base.EndInvoke();
            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// The value the result was completed with (default when it was completed with an exception).
        /// </summary>
        public new T Result => base.Result == null ? default(T) : (T)base.Result;
    }
}
