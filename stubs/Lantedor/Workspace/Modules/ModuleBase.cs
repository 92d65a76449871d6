// Stand-in for the workspace host's module base (the host framework is not here): a module finds, in its own assembly,
// the types its loaders support and hands them to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Workspace.Interfaces.Modules;

namespace Lantedor.Workspace.Modules
{
    public abstract class ModuleBase : IModule, IDisposable
    {
        readonly List<ILoader> m_loaders = new List<ILoader>();

        public virtual string Name => GetType().FullName;

        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The loaders of the module.
        /// </summary>
        protected IList<ILoader> Loaders => m_loaders;

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            if (workspace != null)
            {
                workspace.Initialized += OnWorkspaceInitialized;
            }
        }

        /// <summary>
        /// Loads, with each loader, the types of the module's assembly it supports.
        /// </summary>
        public virtual void Load()
        {
            foreach (ILoader loader in m_loaders.OrderBy(l => l.Priority))
            {
                Load(loader, Discover(loader.SupportedType));
            }
        }

        /// <summary>
        /// The concrete types of the module's own assembly that are (or derive from) <paramref name="interfaceType"/>.
        /// </summary>
        protected virtual IList<Type> Discover(Type interfaceType)
        {
            return Discover(GetType().Assembly, interfaceType);
        }

        /// <summary>
        /// The concrete types of <paramref name="assembly"/> that are (or derive from) <paramref name="interfaceType"/>.
        /// </summary>
        protected IList<Type> Discover(Assembly assembly, Type interfaceType)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && (interfaceType.IsAssignableFrom(t) || t.IsSubclassOf(interfaceType))).ToList();
        }

        protected bool Load(ILoader loader, IList<Type> types)
        {
            return types.Count > 0 && loader.Load(types);
        }

        protected bool Unload(ILoader loader, IList<Type> types)
        {
            return types.Count > 0 && loader.Unload(types);
        }

        protected virtual void OnWorkspaceInitialized(InitializedEventArgs e)
        {
        }

        void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            OnWorkspaceInitialized(e);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Workspace != null)
            {
                Workspace.Initialized -= OnWorkspaceInitialized;
            }
        }
    }
}
