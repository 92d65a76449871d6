// Stand-in for the framework (the framework assembly is not here): an error the directory reported on a change.
using System;
using Lantedor.Synergis.Common;
namespace Lantedor.Sentinel.DSProxy
{
    public class DirectoryProxyException : Exception
    {
        public DirectoryProxyException(SystemError error)
            : base(error?.GetResourceMessage())
        {
            Error = error;
        }

        public SystemError Error { get; }
    }
}
