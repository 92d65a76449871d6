// Stand-in for the framework's exception extensions (the framework assembly is not here).
using System;

namespace Lantedor
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The innermost exception, following InnerException (and the single inner exception of an AggregateException).
        /// </summary>
        public static Exception GetDeepestException(this Exception exception)
        {
            Exception current = exception;
            while (true)
            {
                var aggregate = current as AggregateException;
                Exception inner = aggregate != null && aggregate.InnerExceptions.Count == 1 ? aggregate.InnerExceptions[0] : current.InnerException;
                if (inner == null)
                {
                    return current;
                }
                current = inner;
            }
        }
    }
}
