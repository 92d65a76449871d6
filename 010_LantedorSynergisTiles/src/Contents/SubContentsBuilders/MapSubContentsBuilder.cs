/*
 * Adds the content of a tile plugin entity to the caller's list according to its display mode, and
 * adds nothing for other entities. Map mode needs a file and adds a MapContent built from the
 * fields, ExternalApplication needs a URL and adds a WebContent keyed by the plugin guid, and
 * EmbeddedApplication always adds a MapContent. It never sets CurrentTileContent.
 */
namespace Lantedor.Synergis.Tiles.Contents.SubContentsBuilders
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;

    /// <summary>
    /// Represents the tile plugin sub contents builder.
    /// </summary>
    public sealed class MapSubContentsBuilder : SubContentsBuilderBase
    {
        /// <inheritdoc />
        public override void Build(IBOEntity source, FieldsCollection fields, ref List<ITileContent> contents)
        {
            var tilePlugin = source as IBOTilePlugin;
            if (tilePlugin != null)
            {
                // Modes not listed here add nothing, and existing items in the list are kept.
                switch (tilePlugin.DisplayMode)
                {
                    case TilePluginDisplayMode.Map:
                        if (tilePlugin.File != Guid.Empty)
                        {
                            contents.Add(new MapContent(fields));
                        }

                        break;

                    case TilePluginDisplayMode.ExternalApplication:
                        if (!string.IsNullOrEmpty(tilePlugin.Url))
                        {
                            contents.Add(new WebContent(tilePlugin.EntityGuid));
                        }

                        break;

                    case TilePluginDisplayMode.EmbeddedApplication:
                        contents.Add(new MapContent(fields));
                        break;
                }
            }
        }
    }
}
