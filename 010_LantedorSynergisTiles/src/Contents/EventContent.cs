using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of an event record; its source is the record's SourceEntityGuid.
    /// </summary>
    public class EventContent : TileContentGroup, IEventContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventContent"/> class.
        /// </summary>
        /// <param name="fields">The fields of the event.</param>
        /// <param name="contents">The contents to show with the event; may be null.</param>
        public EventContent(FieldsCollection fields, IEnumerable<IContent> contents)
            : base(fields)
        {
            if (contents != null)
            {
                Merge(contents);
            }
        }

        /// <inheritdoc />
        public Guid Source => GetValueOrDefault<Guid>("SourceEntityGuid");
    }
}
