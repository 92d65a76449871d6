namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Synergis.Common.Interfaces.Pages;

    /// <summary>
    /// Contextual action context for actions invoked in regular AccessManager configuration tasks.
    /// </summary>
    public sealed class ConfigurationContextualActionContext : ContextualActionContext, IConfigurationContextualActionContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="page">The page</param>
        /// <param name="selectedEntities">The selected entities</param>
        public ConfigurationContextualActionContext(UIElement target, IConfigurationPage page, IList<Guid> selectedEntities) : base(target)
        {
            this.Page = page;
            this.SelectedEntities = selectedEntities;
        }

        /// <summary>
        /// Gets the unique identifier of the context.
        /// </summary>
        public override Guid Id
        {
            get { return ContextualActionContextGuids.Configuration; }
        }

        /// <summary>
        /// Gets the page
        /// </summary>
        public IConfigurationPage Page { get; private set; }

        /// <summary>
        /// Gets the selected entities
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }
    }
}
