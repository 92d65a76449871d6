// Stand-in for the directory client's entity contract (the framework assembly is not here): an alarm, its color and the entities attached to it.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAlarm : IBOEntity
    {
        IList<Guid> AttachedEntities { get; }

        Color AlarmColor { get; }
    }
}
