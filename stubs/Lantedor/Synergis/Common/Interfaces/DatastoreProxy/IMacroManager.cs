// Stand-in for the directory client (the framework assembly is not here): runs macros.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IMacroManager
    {
        IAsyncResult BeginExecuteMacro(Guid macro);
    }
}
