using System;
using System.Collections.Generic;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces.Modules;

namespace Lantedor.Synergis.Windows.Data.Modules
{
    /// <summary>
    /// A loader that registers the types it loads (not instances of them) with a service of the workspace.
    /// </summary>
    public abstract class TypeLoader : ILoader
    {
        protected TypeLoader(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Gets the workspace the types are registered with.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        public abstract Type SupportedType { get; }

        public virtual int Priority
        {
            get { return 0; }
        }

        /// <summary>
        /// Registers each type; returns whether all were registered.
        /// </summary>
        public bool Load(IList<Type> types)
        {
            bool result = true;
            foreach (Type type in types)
            {
                result &= Load(type);
            }
            return result;
        }

        /// <summary>
        /// Unregisters each type; returns whether all were unregistered.
        /// </summary>
        public bool Unload(IList<Type> types)
        {
            bool result = true;
            foreach (Type type in types)
            {
                result &= Unload(type);
            }
            return result;
        }

        /// <summary>
        /// Gets the service of the workspace of type <typeparamref name="TService"/>, or null.
        /// </summary>
        protected TService GetService<TService>() where TService : class
        {
            return Workspace != null && Workspace.Services != null ? Workspace.Services.Get<TService>() : null;
        }

        protected abstract bool Load(Type type);

        protected abstract bool Unload(Type type);
    }
}
