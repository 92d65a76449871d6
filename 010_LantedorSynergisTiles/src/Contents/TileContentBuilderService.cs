/*
 * The tile content builder service of the workspace; the shared components loader of a module adds
 * it to the workspace's services, as the content builders loader adds the content builder
 * extensions. It asks those extensions in order of priority, highest first. A record, an entity or
 * a tile content text gets the first content that an extension builds for it; an entity that no
 * extension of the asked kinds builds gets its own group when entity content is asked for. Sub
 * contents are those of every extension, in order. Dragged data is built when it is a content
 * group, an entity guid, a record or a tile content text; other data has no content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Builds tile contents through the content builder extensions.
    /// </summary>
    public sealed class TileContentBuilderService : ITileContentBuilderService, ISharedComponent, Lantedor.Workspace.IWorkspaceExtension
    {
        #region Fields

        private IWorkspace m_workspace;

        #endregion

        #region Properties

        private IEnumerable<ContentBuilderExtensionBase> Extensions
        {
            get { return m_workspace.Services.GetAll<ContentBuilderExtensionBase>().OrderByDescending(extension => extension.Priority); }
        }

        #endregion

        #region IWorkspaceExtension

        /// <inheritdoc />
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = (IWorkspace)workspace;
            IsInUseChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public bool IsInUse => m_workspace != null;

        /// <inheritdoc />
        public event EventHandler IsInUseChanged;

        #endregion

        #region ITileContentBuilderService

        /// <inheritdoc />
        public ITileContentGroup Build(Guid entityGuid)
        {
            return Build(entityGuid, ContentTypes.All);
        }

        /// <inheritdoc />
        public ITileContentGroup Build(Guid entityGuid, ContentTypes contentTypes)
        {
            if (entityGuid == Guid.Empty)
            {
                return null;
            }

            foreach (ContentBuilderExtensionBase extension in Extensions.Where(x => (x.ContentTypes & contentTypes) != 0))
            {
                ITileContentGroup group = extension.Build(entityGuid);
                if (group != null)
                {
                    return group;
                }
            }

            return (contentTypes & ContentTypes.Entities) != 0 ? EntityContentGroup.Build(m_workspace, entityGuid) : null;
        }

        /// <inheritdoc />
        public ITileContentGroup Build(string tileContent)
        {
            Guid entityGuid;
            if (Guid.TryParse(tileContent, out entityGuid))
            {
                return Build(entityGuid);
            }

            var serialization = m_workspace.Services.Get<ISerializationDragDropService>();
            return serialization != null ? Build(serialization.Deserialize(tileContent)) : null;
        }

        /// <inheritdoc />
        public ITileContentGroup Build(object data)
        {
            switch (data)
            {
                case ITileContentGroup group:
                    return group;

                case Guid entityGuid:
                    return Build(entityGuid);

                case string tileContent:
                    return Build(tileContent);

                case FieldsCollection fields:
                    foreach (ContentBuilderExtensionBase extension in Extensions)
                    {
                        ITileContentGroup content = extension.BuildContent(fields);
                        if (content != null)
                        {
                            return content;
                        }
                    }

                    break;
            }

            return null;
        }

        /// <inheritdoc />
        public IList<ITileContent> BuildSubContents(Guid source, FieldsCollection fields)
        {
            ITileContent current;
            return BuildSubContents(source, null, fields, out current);
        }

        /// <inheritdoc />
        public IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            current = null;
            var contents = new List<ITileContent>();
            foreach (ContentBuilderExtensionBase extension in Extensions)
            {
                ITileContent extensionCurrent;
                IList<ITileContent> extensionContents = extension.BuildSubContents(source, parent, fields, out extensionCurrent);
                if (extensionContents != null)
                {
                    contents.AddRange(extensionContents);
                }

                if (current == null)
                {
                    current = extensionCurrent;
                }
            }

            return contents;
        }

        #endregion
    }
}
