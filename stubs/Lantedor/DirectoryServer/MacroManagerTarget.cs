// Stand-in for the directory client (the directory server is not rebuilt here): the macro manager. A macro is a script
// that the directory server runs; the in-process directory does not run scripts: it tells that the macro entity ran,
// with the events MacroStarted and MacroCompleted on it. Only a logged-on user may run a macro the directory holds.
using System;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.DirectoryServer
{
    public sealed class MacroManagerTarget
    {
        readonly DirectoryClient m_client;

        public MacroManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public IAsyncResult BeginExecuteMacro(Guid macro)
        {
            var result = new AsyncResult();
            DirectoryEntity entity = m_client.Directory.Find(macro);
            if (!m_client.IsLoggedOn)
            {
                result.Complete(new InvalidOperationException("Not logged on to the directory."));
            }
            else if (entity == null || (EntityQueryBase.GetEntityType(entity) != EntityType.Macro && EntityQueryBase.GetEntityType(entity) != EntityType.MacroEntity))
            {
                result.Complete(new ArgumentException("No macro " + macro, nameof(macro)));
            }
            else
            {
                m_client.Directory.RaiseEvent(entity, "MacroStarted");
                m_client.Directory.RaiseEvent(entity, "MacroCompleted");
                result.Complete(macro);
            }
            return result;
        }
    }
}
