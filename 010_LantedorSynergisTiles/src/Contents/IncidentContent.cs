using System;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of an incident record; its id is the incident's.
    /// </summary>
    public sealed class IncidentContent : TileContentGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IncidentContent"/> class.
        /// </summary>
        /// <param name="fields">The fields of the incident.</param>
        public IncidentContent(FieldsCollection fields)
            : base(fields)
        {
            UniqueId = GetValueOrDefault<Guid>("IncidentGuid");
        }
    }
}
