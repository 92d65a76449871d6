// Stand-in for the directory client (the framework assembly is not here): the log-on events of the datastore proxy
// that the client code reaches through this interface.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Sentinel.DSProxy
{
    public interface ITodoRemoveFromProxy
    {
        event EventHandler<LoggedOnEventArgs> LoggedOn;

        event EventHandler<LoggedOffEventArgs> LoggedOff;
    }
}
