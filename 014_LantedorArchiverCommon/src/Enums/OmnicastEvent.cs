using System;

namespace Lantedor.Archiver.Common.Enums
{
    /// <summary>
    /// Represents the events that an archiving agent reports about the entities it handles.
    /// </summary>
    [Serializable]
    public enum OmnicastEvent
    {
        /// <summary>
        /// No event.
        /// </summary>
        None = 0,

        /// <summary>
        /// The agent found an expired file older than the retention period allows (the event's XML data is a
        /// <see cref="XmlTooOldExpiredFileFoundEvent"/>).
        /// </summary>
        Application_TooOldExpiredFileFound = 1,
    }
}
