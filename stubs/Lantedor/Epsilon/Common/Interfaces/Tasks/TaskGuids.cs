// Stand-in for the client shell's task catalogue (the host framework is not here): the ids of the task types the code opens.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Tasks
{
    public static class TaskGuids
    {
        /// <summary>
        /// The monitoring task (live tiles).
        /// </summary>
        public static readonly Guid Monitoring = new Guid("8E5A1B2C-3D4F-4A6B-9C7D-0E1F2A3B4C5D");
    }
}
