// Stand-in for the framework's logging API (not available here): the logger interface the parts call.
using System;

namespace Lantedor.Diagnostics.Logging
{
    public interface ILogger
    {
        void TraceFatal(Exception exception, string format, params object[] args);

        void TraceFatal(string format, params object[] args);

        void TraceError(string format, params object[] args);

        void TraceInformation(string format, params object[] args);
    }
}
