using System;
using System.Collections.Generic;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces.Modules;

namespace Lantedor.Synergis.Windows.Data.Modules
{
    /// <summary>
    /// A loader that makes an instance of each type it loads (with its parameterless constructor) and hands it on.
    /// </summary>
    /// <typeparam name="T">The type of the plug-ins loaded.</typeparam>
    public abstract class InstanceLoader<T> : ILoader where T : class
    {
        #region Fields

        private readonly Dictionary<Type, T> m_instances = new Dictionary<Type, T>();

        #endregion

        #region Constructor

        protected InstanceLoader(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the workspace the plug-ins are loaded into.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the type of the plug-ins loaded.
        /// </summary>
        public Type SupportedType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Gets the order of the loader: lower loads first.
        /// </summary>
        public virtual int Priority
        {
            get { return 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes and loads an instance of each type not loaded yet; returns whether all were loaded. A type without a
        /// parameterless constructor is not loaded.
        /// </summary>
        public bool Load(IList<Type> types)
        {
            bool result = true;
            foreach (Type type in types)
            {
                if (m_instances.ContainsKey(type))
                {
                    continue;
                }
                if (type.GetConstructor(Type.EmptyTypes) == null)
                {
                    result = false;
                    continue;
                }
                var instance = (T)Activator.CreateInstance(type);
                if (Load(instance))
                {
                    m_instances.Add(type, instance);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Unloads the instances of the types; returns whether all were unloaded.
        /// </summary>
        public bool Unload(IList<Type> types)
        {
            bool result = true;
            foreach (Type type in types)
            {
                T instance;
                if (!m_instances.TryGetValue(type, out instance))
                {
                    continue;
                }
                if (Unload(instance))
                {
                    m_instances.Remove(type);
                    (instance as IDisposable)?.Dispose();
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Hands on a new instance; returns whether it was loaded.
        /// </summary>
        protected abstract bool Load(T instance);

        /// <summary>
        /// Takes back an instance; returns whether it was unloaded.
        /// </summary>
        protected abstract bool Unload(T instance);

        #endregion
    }
}
