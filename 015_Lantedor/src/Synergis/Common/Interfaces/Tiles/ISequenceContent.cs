using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// Describes an alarm sequence content.
    /// </summary>
    public interface ISequenceContent : ISequenceableContent, ITileContentGroup
    {
        /// <summary>
        /// Gets the entity GUID.
        /// </summary>
        Guid EntityGuid { get; }
    }
}
