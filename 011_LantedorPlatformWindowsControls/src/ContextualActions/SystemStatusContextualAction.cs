namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Interfaces.SystemStatus.Providers;
    using Lantedor.Platform.Windows.Data.ContextualActions;

    /// <summary>
    /// Base class for system status contextual actions.
    /// </summary>
    public abstract class SystemStatusContextualAction : ContextualAction, ISystemStatusContextualAction
    {
        /// <summary>
        /// Gets the contexts this contextual action supports
        /// </summary>
        /// <value>The supported contexts.</value>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                return new List<Guid>() { ContextualActionContextGuids.SystemStatus };
            }
        }

        /// <summary>
        /// Executes this contextual action for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        public abstract bool Execute(ISystemStatusContextualActionContext context);

        /// <summary>
        /// Determines whether this contextual action can be executed for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public sealed override bool CanExecute(IContextualActionContext context)
        {
            var casted = context as ISystemStatusContextualActionContext;
            return casted != null && CanExecute(casted);
        }

        /// <summary>
        /// Determines whether this contextual action can be executed for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True by default</returns>
        public virtual bool CanExecute(ISystemStatusContextualActionContext context)
        {
            return true;
        }

        /// <summary>
        /// Executes this contextual action for the given context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public sealed override bool Execute(IContextualActionContext context)
        {
            var casted = context as ISystemStatusContextualActionContext;
            return casted != null && Execute(casted);
        }

        /// <summary>
        /// Returns whether the provider is of a given type.
        /// </summary>
        /// <param name="provider">The system status provider to evaluate.</param>
        /// <param name="type">The type to compare to.</param>
        /// <returns>True if the provider is of the type given, false otherwise</returns>
        protected bool ProviderIsOfType(ISystemStatusProvider provider, Type type)
        {
            return type.IsAssignableFrom(provider.GetType()) || provider.GetType().IsSubclassOf(type);
        }
    }
}
