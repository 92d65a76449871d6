using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Drag support over the tile content builder: the content of a dragged entity is built by the service and packed
    /// in a data object the way the tiles read it back on drop (the content group under its own type's format, the
    /// entity guid, and the drag source under "DragSource"). Prefetch builds the contents of several entities ahead,
    /// and the next BuildDraggableObject of each takes the prebuilt content.
    /// </summary>
    public static class TileContentBuilderServiceExtensions
    {
        /// <summary>
        /// The format under which the drag source is stored, as the tiles read it.
        /// </summary>
        public const string DragSourceFormat = "DragSource";

        private static readonly ConditionalWeakTable<ITileContentBuilderService, Dictionary<Guid, ITileContentGroup>> s_prefetched =
            new ConditionalWeakTable<ITileContentBuilderService, Dictionary<Guid, ITileContentGroup>>();

        /// <summary>
        /// Builds the data object to drag for the entity; null when the service builds no content for it.
        /// </summary>
        public static DataObject BuildDraggableObject(this ITileContentBuilderService service, Guid entityGuid, DependencyObject dragSource, ContentTypes contentTypes)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            ITileContentGroup content = TakePrefetched(service, entityGuid) ?? service.Build(entityGuid, contentTypes);
            if (content == null)
            {
                return null;
            }

            var result = new DataObject();
            result.SetData(content);
            result.SetData(typeof(Guid), entityGuid);
            if (dragSource != null)
            {
                result.SetData(DragSourceFormat, dragSource);
            }
            return result;
        }

        /// <summary>
        /// Builds the contents of the entities ahead of their BuildDraggableObject calls.
        /// </summary>
        public static void Prefetch(this ITileContentBuilderService service, IEnumerable<Guid> entityGuids, ContentTypes contentTypes)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }
            if (entityGuids == null)
            {
                return;
            }

            Dictionary<Guid, ITileContentGroup> prefetched = s_prefetched.GetOrCreateValue(service);
            lock (prefetched)
            {
                foreach (Guid entityGuid in entityGuids)
                {
                    if (!prefetched.ContainsKey(entityGuid))
                    {
                        ITileContentGroup content = service.Build(entityGuid, contentTypes);
                        if (content != null)
                        {
                            prefetched.Add(entityGuid, content);
                        }
                    }
                }
            }
        }

        private static ITileContentGroup TakePrefetched(ITileContentBuilderService service, Guid entityGuid)
        {
            if (s_prefetched.TryGetValue(service, out Dictionary<Guid, ITileContentGroup> prefetched))
            {
                lock (prefetched)
                {
                    if (prefetched.TryGetValue(entityGuid, out ITileContentGroup content))
                    {
                        prefetched.Remove(entityGuid);
                        return content;
                    }
                }
            }
            return null;
        }
    }
}
