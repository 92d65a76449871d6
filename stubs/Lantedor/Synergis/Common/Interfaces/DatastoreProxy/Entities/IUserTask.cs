// Stand-in for the directory client's task contract (the framework assembly is not here): a saved task (a public task
// entity, or a private task kept in the user's layouts).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IUserTask
    {
        Guid Guid { get; }

        string Name { get; set; }

        /// <summary>
        /// The task type id (see TaskAttribute).
        /// </summary>
        Guid TaskType { get; set; }

        Guid TaskSubType { get; set; }

        /// <summary>
        /// The saved state of the task (its page's serialized data).
        /// </summary>
        string Context { get; set; }
    }
}
