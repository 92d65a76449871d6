using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// The content of an event.
    /// </summary>
    public interface IEventContent : ITileContentGroup
    {
        /// <summary>
        /// Gets the entity that raised the event.
        /// </summary>
        Guid Source { get; }
    }
}
