namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;

    /// <summary>
    /// Base implementation of a contextual action context.
    /// </summary>
    public abstract class ContextualActionContext : IContextualActionContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">The target of the context.</param>
        protected ContextualActionContext(UIElement target)
        {
            Target = target;
        }

        /// <summary>
        /// Gets the unique identifier of the context.
        /// </summary>
        public abstract Guid Id { get; }

        /// <summary>
        /// Gets The target of the action.
        /// </summary>
        /// <value>The target.</value>
        public UIElement Target { get; private set; }
    }
}
