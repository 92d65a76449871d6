using System;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.Utilities
{
    /// <summary>
    /// What <see cref="ProcessInstanceCleaner"/> does to a duplicate process it finds.
    /// </summary>
    [Flags]
    public enum ProcessCleanerActions
    {
        None = 0,

        /// <summary>
        /// Saves a memory dump of the duplicate.
        /// </summary>
        Dump = 1,

        /// <summary>
        /// Terminates the duplicate.
        /// </summary>
        Kill = 2,
    }
}
