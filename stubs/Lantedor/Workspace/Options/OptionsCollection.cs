// Stand-in for the framework (the framework assembly is not here): the workspace's groups of user options, found by their name.
// The derived collection exports and imports them; each extension saves its options in the folder of their persistence.
using System;
using System.Collections.Generic;
using System.Linq;
namespace Lantedor.Workspace.Options
{
    public abstract class OptionsCollection : IOptionsCollection, IDisposable
    {
        private readonly Dictionary<string, IOptionsExtension> m_extensions = new Dictionary<string, IOptionsExtension>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The group of options of that name, null when the workspace has none.
        /// </summary>
        public IOptionsExtension this[string name]
        {
            get { return m_extensions.TryGetValue(name, out IOptionsExtension extension) ? extension : null; }
        }

        public IEnumerable<IOptionsExtension> Extensions => m_extensions.Values;

        public void Add(IOptionsExtension extension)
        {
            m_extensions[extension.Name] = extension;
        }

        /// <summary>
        /// The workspace, once it initialized the collection.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        public IEnumerator<IOptionsExtension> GetEnumerator()
        {
            return m_extensions.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Reads the saved options of every extension.
        /// </summary>
        public virtual void LoadOptions()
        {
            foreach (OptionsExtension extension in m_extensions.Values.OfType<OptionsExtension>())
            {
                extension.LoadOptions();
            }
        }

        /// <summary>
        /// Saves the options of every extension.
        /// </summary>
        public virtual void Save()
        {
            foreach (OptionsExtension extension in m_extensions.Values.OfType<OptionsExtension>())
            {
                extension.ForceSaveOptions();
            }
        }

        public abstract string Export(IEnumerable<Type> persistenceAttributes, IEnumerable<IOptionsExtension> extensions);

        /// <summary>
        /// Exports the options of every extension, of every persistence (local, machine and user).
        /// </summary>
        public string Export()
        {
            return Export(new[] { typeof(Lantedor.Windows.Data.Options.LocalPersistenceAttribute), typeof(Lantedor.Windows.Data.Options.MachinePersistenceAttribute), typeof(Lantedor.Windows.Data.Options.UserPersistenceAttribute) }, Extensions.ToList());
        }

        public abstract bool Import(string xml, IEnumerable<Type> persistenceAttributes, IEnumerable<IOptionsExtension> extensions, out string log);

        /// <summary>
        /// The folder where the options of a persistence are saved, or null for the user's options, which the directory
        /// keeps.
        /// </summary>
        public static string GetPersistenceAttributeFolder(Type persistenceAttribute)
        {
            if (persistenceAttribute == typeof(Lantedor.Windows.Data.Options.LocalPersistenceAttribute))
            {
                return System.IO.Path.Combine(Lantedor.Synergis.Common.Config.Define.Product.LocalApplicationData, "LocalOptions");
            }
            if (persistenceAttribute == typeof(Lantedor.Windows.Data.Options.MachinePersistenceAttribute))
            {
                return System.IO.Path.Combine(Lantedor.Synergis.Common.Config.Define.Product.MachineApplicationData, "MachineOptions");
            }
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_extensions.Clear();
            }
        }
    }
}
