#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace;
using Lantedor.Workspace.Modules;
using ModuleBase = Lantedor.Synergis.Windows.Data.ModuleBase;

#endregion

namespace Lantedor.Platform.Workspace.Modules
{
    /// <summary>
    /// Loads the modules that the module manifest lists into the workspace.
    /// </summary>
    /// <remarks>
    /// The manifest (<see cref="ManifestFilename"/>, beside the program) holds a Module element per module, each a
    /// <see cref="ModuleAssemblyDefinition"/>: the module's assembly, and the assemblies whose reports and tasks the
    /// module offers as well.
    /// </remarks>
    public class ModuleLoader
    {
        #region Constants

        /// <summary>
        /// The name of the module manifest.
        /// </summary>
        public const string ManifestFilename = "Modules.xml";

        #endregion

        #region Fields

        readonly List<ModuleAssemblyDefinition> m_modules = new List<ModuleAssemblyDefinition>();
        IWorkspace m_workspace;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the modules of the manifest that could be read.
        /// </summary>
        public IList<ModuleAssemblyDefinition> Modules
        {
            get { return m_modules; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the module manifest beside the program.
        /// </summary>
        /// <param name="workspace">The workspace the modules are loaded into.</param>
        public void Initialize(IWorkspace workspace)
        {
            Initialize(workspace, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ManifestFilename));
        }

        /// <summary>
        /// Reads a module manifest; a module whose assembly cannot be loaded is traced and left out.
        /// </summary>
        /// <param name="workspace">The workspace the modules are loaded into.</param>
        /// <param name="manifest">The path of the manifest.</param>
        public void Initialize(IWorkspace workspace, string manifest)
        {
            m_workspace = workspace;
            m_modules.Clear();

            if (!File.Exists(manifest))
            {
                ApplicationDiagnostic.Trace(String.Format("The module manifest {0} doesn't exist", manifest));
                return;
            }

            var serializer = new XmlSerializer(typeof(ModuleAssemblyDefinition));
            using (XmlReader reader = XmlReader.Create(manifest))
            {
                reader.MoveToContent();
                while (reader.ReadToFollowing("Module"))
                {
                    var module = (ModuleAssemblyDefinition)serializer.Deserialize(reader.ReadSubtree());
                    try
                    {
                        module.Module = CreateModuleFile(Path.GetDirectoryName(Path.GetFullPath(manifest)), module.AssemblyName);
                        m_modules.Add(module);
                    }
                    catch (Exception e)
                    {
                        ApplicationDiagnostic.Trace(String.Format("Unable to load the module {0}", module.AssemblyName), e);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the modules that need a licence.
        /// </summary>
        public IList<ModuleAssemblyDefinition> GetLicensedModules()
        {
            return m_modules.Where(module => module.Module.RequiresLicense).ToList();
        }

        /// <summary>
        /// Gets the modules that need no licence.
        /// </summary>
        public IList<ModuleAssemblyDefinition> GetUnlicensedModules()
        {
            return m_modules.Where(module => !module.Module.RequiresLicense).ToList();
        }

        /// <summary>
        /// Creates the module of a definition, once, initializes it with the workspace and adds it to the workspace's
        /// modules; the assemblies of its reports and tasks are discovered with its own.
        /// </summary>
        /// <param name="module">The module definition.</param>
        public void InitializeModule(ModuleAssemblyDefinition module)
        {
            ModuleFile file = module.Module;
            if (file.AssemblyLoaded)
            {
                return;
            }
            if (file.ModuleType == null)
            {
                throw new InvalidOperationException(String.Format("The assembly {0} holds no module", file.Path));
            }

            var instance = (IModule)Activator.CreateInstance(file.ModuleType);
            var moduleBase = instance as ModuleBase;
            if (moduleBase != null)
            {
                AddDiscoverableAssemblies(moduleBase, module.Reports, typeof(object));
                AddDiscoverableAssemblies(moduleBase, module.Tasks, typeof(PageLayoutBase));
            }
            instance.Initialize(m_workspace);
            m_workspace.Modules.Add(instance);
            file.Instance = instance;
        }

        /// <summary>
        /// Loads the content of the module of a definition (its module must be initialized).
        /// </summary>
        /// <param name="module">The module definition.</param>
        public void LoadModule(ModuleAssemblyDefinition module)
        {
            LoadModule(module.Module.Instance);
        }

        /// <summary>
        /// Loads the content of a module.
        /// </summary>
        /// <param name="module">The module.</param>
        public void LoadModule(IModule module)
        {
            module.Load();
        }

        /// <summary>
        /// Creates and initializes the module of an assembly that the manifest does not list.
        /// </summary>
        /// <param name="filePath">The path of the assembly.</param>
        /// <returns>The module, not loaded yet.</returns>
        public IModule LoadModule(string filePath)
        {
            var module = new ModuleAssemblyDefinition
            {
                AssemblyName = Path.GetFileNameWithoutExtension(filePath),
                Module = new ModuleFile(filePath, Assembly.LoadFrom(filePath))
            };
            InitializeModule(module);
            m_modules.Add(module);
            return module.Module.Instance;
        }

        #endregion

        #region Private Methods

        static ModuleFile CreateModuleFile(string folder, string assemblyName)
        {
            string path = Path.Combine(folder, assemblyName + ".dll");
            return new ModuleFile(path, Assembly.LoadFrom(path));
        }

        static void AddDiscoverableAssemblies(ModuleBase module, IEnumerable<AssemblyDefinition> assemblies, Type discoverableType)
        {
            if (assemblies == null)
            {
                return;
            }
            foreach (AssemblyDefinition assembly in assemblies)
            {
                module.AddDiscoverableAssembly(assembly.AssemblyName + ".dll", new List<Type> { discoverableType });
            }
        }

        #endregion
    }
}
