// Stand-in for the workspace host's module list (the host framework is not here): the modules of a workspace, and
// whether the workspace has loaded them all.
using System;
using System.Collections.ObjectModel;

namespace Lantedor.Workspace.Modules
{
    public class ModuleCollection : Collection<IModule>
    {
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Raised once the workspace has loaded all its modules.
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// Called by the workspace once all its modules are loaded.
        /// </summary>
        public void OnLoaded()
        {
            IsLoaded = true;
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the workspace unloads the modules that need a connection (at log-off).
        /// </summary>
        public event EventHandler Unloaded;

        public void OnUnloaded()
        {
            IsLoaded = false;
            Unloaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
