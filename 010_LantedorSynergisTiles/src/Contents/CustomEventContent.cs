using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of a custom event record.
    /// </summary>
    public sealed class CustomEventContent : EventContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEventContent"/> class.
        /// </summary>
        /// <param name="fields">The fields of the event.</param>
        /// <param name="contents">The contents to show with the event; may be null.</param>
        public CustomEventContent(FieldsCollection fields, IEnumerable<IContent> contents)
            : base(fields, contents)
        {
        }
    }
}
