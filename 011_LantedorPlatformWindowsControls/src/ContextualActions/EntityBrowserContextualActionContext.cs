namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;

    /// <summary>
    /// Contextual action context for user configuration tasks.
    /// </summary>
    public sealed class EntityBrowserContextualActionContext : ContextualActionContext, IEntityBrowserContextualActionContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowserContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="selectedEntities">The selected entities</param>
        public EntityBrowserContextualActionContext(UIElement target, IList<Guid> selectedEntities) : base(target)
        {
            this.SelectedEntities = selectedEntities;
        }

        /// <summary>
        /// Gets the unique identifier of the context.
        /// </summary>
        public override Guid Id
        {
            get { return ContextualActionContextGuids.EntityBrowser; }
        }

        /// <summary>
        /// Gets the selected entities. If this is called outside of Security Desk, the guid list should be empty.
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }
    }
}
