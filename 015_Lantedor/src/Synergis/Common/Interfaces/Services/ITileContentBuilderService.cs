using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>
    /// Builds the tile contents of entities, events and dragged data.
    /// </summary>
    public interface ITileContentBuilderService
    {
        ITileContentGroup Build(Guid entityGuid);

        ITileContentGroup Build(Guid entityGuid, ContentTypes contentTypes);

        /// <summary>
        /// Builds the content that a custom event's tile content text describes.
        /// </summary>
        ITileContentGroup Build(string tileContent);

        /// <summary>
        /// Builds the content of any data: fields of an event, an entity guid, a dragged object.
        /// </summary>
        ITileContentGroup Build(object data);

        IList<ITileContent> BuildSubContents(Guid source, FieldsCollection fields);

        IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current);
    }
}
