// Stand-in for the directory client (the framework assembly is not here): the error the proxy raises when it refuses a change.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public class OperationDeniedByProxyException : Exception
    {
        public OperationDeniedByProxyException(string message)
            : base(message)
        {
        }
    }
}
