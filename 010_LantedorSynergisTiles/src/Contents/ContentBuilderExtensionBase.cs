/*
 * Base of the extensions that the tile content builder service asks, in order of priority, for the
 * content of a record or of an entity; the content builders loader of a module adds them to the
 * workspace's services. Initialize gives the extension the workspace and its directory proxy. The
 * content of an entity is what the extension builds for it specially, else the entity's own group;
 * an entity the directory does not know has none. Type names map to types through the type store.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Helpers;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents an extension of the tile content builder.
    /// </summary>
    public abstract class ContentBuilderExtensionBase : IContentBuilder, Lantedor.Workspace.IWorkspaceExtension
    {
        #region Properties

        /// <summary>
        /// Gets the kinds of content the extension builds.
        /// </summary>
        public abstract ContentTypes ContentTypes { get; }

        /// <summary>
        /// Gets the priority of the extension; the builder asks higher priorities first.
        /// </summary>
        public abstract int Priority { get; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        protected IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the directory proxy of the workspace.
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the extension.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        /// <inheritdoc />
        void Lantedor.Workspace.IWorkspaceExtension.Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Initialize((IWorkspace)workspace);
        }

        /// <summary>
        /// Builds the content of an entity.
        /// </summary>
        /// <param name="entityGuid">The entity.</param>
        /// <returns>The content, or null if the directory does not know the entity.</returns>
        public ITileContentGroup Build(Guid entityGuid)
        {
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (entity == null)
            {
                return null;
            }

            return BuildSpecialized(entity) ?? EntityContentGroup.Build(Workspace, entityGuid);
        }

        /// <summary>
        /// Builds the sub contents of an entity for a record.
        /// </summary>
        public abstract IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current);

        /// <summary>
        /// Gets the type of a serialized object's type name.
        /// </summary>
        public virtual Type GetObjectType(string objectTypeName)
        {
            return TypeStore.Instance.Get(objectTypeName);
        }

        /// <summary>
        /// Builds the content of a record for the builder service.
        /// </summary>
        internal ITileContentGroup BuildContent(FieldsCollection data)
        {
            return Build(data);
        }

        /// <summary>
        /// Builds the content of a record.
        /// </summary>
        /// <returns>The content, or null if the extension has none for the record.</returns>
        protected abstract ITileContentGroup Build(FieldsCollection data);

        /// <summary>
        /// Builds the content that the extension makes specially for an entity.
        /// </summary>
        /// <returns>The content, or null if the extension has none of its own for the entity.</returns>
        protected abstract ITileContentGroup BuildSpecialized(IBOEntity boEntity);

        /// <summary>
        /// Tells whether a field of a record holds a guid other than Guid.Empty.
        /// </summary>
        protected static bool IsValidGuidField(FieldsCollection data, string name)
        {
            return data.Contains(name) && data[name] is Guid && (Guid)data[name] != Guid.Empty;
        }

        #endregion
    }
}
