namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Synergis.Common.Interfaces.Pages;

    /// <summary>
    /// Contextual action context for actions invoked in the Add dialog for AccessManager configuration tasks.
    /// </summary>
    public sealed class AddEntityContextualActionContext : ContextualActionContext, IAddEntityContextualActionContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddEntityContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="page">The page</param>
        /// <param name="selectedEntities">The selected entities</param>
        public AddEntityContextualActionContext(UIElement target, IConfigurationPage page, IList<Guid> selectedEntities) : base(target)
        {
            this.Page = page;
            SelectedEntities = selectedEntities;
        }

        /// <summary>
        /// Gets the unique identifier of the context.
        /// </summary>
        public override Guid Id
        {
            get { return ContextualActionContextGuids.AddEntity; }
        }

        /// <summary>
        /// Gets the page
        /// </summary>
        public IConfigurationPage Page { get; private set; }

        /// <summary>
        /// Gets the selected entities. If this is called outside of Security Desk, the guid list should be empty.
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }
    }
}
