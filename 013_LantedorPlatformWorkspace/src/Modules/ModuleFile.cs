#region Using Directives

using System;
using System.Linq;
using System.Reflection;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Modules;

#endregion

namespace Lantedor.Platform.Workspace.Modules
{
    /// <summary>
    /// Represents the assembly file of a module, the module class it holds and, once loaded, the module itself.
    /// </summary>
    public class ModuleFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleFile"/> class.
        /// </summary>
        /// <param name="path">The path of the assembly.</param>
        /// <param name="assembly">The assembly.</param>
        public ModuleFile(string path, Assembly assembly)
        {
            Path = path;
            Assembly = assembly;
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The types that cannot be loaded here (their dependencies are missing) hold no module.
                types = e.Types;
            }

            ModuleType = types.FirstOrDefault(IsModuleType);
        }

        /// <summary>
        /// Gets the path of the assembly.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the assembly.
        /// </summary>
        public Assembly Assembly { get; private set; }

        /// <summary>
        /// Gets the module class of the assembly, or null when it holds none.
        /// </summary>
        public Type ModuleType { get; private set; }

        /// <summary>
        /// Gets the module, once the workspace loaded the assembly.
        /// </summary>
        public IModule Instance { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the workspace has loaded the module's assembly.
        /// </summary>
        public bool AssemblyLoaded
        {
            get { return Instance != null; }
        }

        /// <summary>
        /// Gets a value indicating whether the module needs a licence (its class names the features it needs).
        /// </summary>
        public bool RequiresLicense
        {
            get { return ModuleType != null && ModuleType.IsDefined(typeof(FeatureAvailabilityAttribute), true); }
        }

        /// <summary>
        /// Gets a value indicating whether the module may be loaded: it has a module class, whose features the licence
        /// of the system makes available.
        /// </summary>
        public bool IsValid
        {
            get { return ModuleType != null && (!RequiresLicense || FeatureAvailabilityManager.Instance.IsAvailable(ModuleType)); }
        }

        static bool IsModuleType(Type type)
        {
            try
            {
                return type != null && type.IsClass && !type.IsAbstract && typeof(IModule).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                // A type whose fields or bases cannot be loaded here is no module.
                return false;
            }
        }

        /// <summary>
        /// Returns the path of the assembly.
        /// </summary>
        public override string ToString()
        {
            return Path;
        }
    }
}
