/*
 * Base for builders that append sub contents for one source entity to a list owned by the caller.
 * Initialize has to be called with a workspace before Build, because it sets the Workspace and the
 * Proxy taken from it, which Build implementations read. CurrentTileContent can only be set by
 * subclasses and is otherwise null.
 */
namespace Lantedor.Synergis.Tiles.Contents.SubContentsBuilders
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;

    /// <summary>
    /// Represents a builder of <see cref="ITileContent"/> that contains sub contents.
    /// </summary>
    public abstract class SubContentsBuilderBase
    {
        /// <summary>
        /// A builder should build the tile content, this method should not return anything.
        /// </summary>
        /// <param name="source">The source entity to build the <see cref="ITileContent"/> for.</param>
        /// <param name="fields">The fields collection.</param>
        /// <param name="contents">The subcontents to build.</param>
        public abstract void Build(IBOEntity source, FieldsCollection fields, ref List<ITileContent> contents);

        /// <summary>
        /// Gets the workspace to use.
        /// </summary>
        protected IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the datastore proxy to use.
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the current TileContent content.
        /// </summary>
        public ITileContent CurrentTileContent { get; protected set; }

        /// <summary>
        /// Initializes the builder.
        /// </summary>
        /// <param name="workspace">The workspace to use.</param>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                // A null workspace throws ArgumentNullException and leaves Workspace and Proxy
                // unchanged.
                throw new ArgumentNullException(@"workspace", @"The workspace should be set to build a sub content");
            }

            Workspace = workspace;
            // Proxy is read from the workspace once, at this point; calling Initialize again
            // replaces both values.
            Proxy = Workspace.Proxy;
        }
    }
}
