namespace Lantedor.Synergis.Windows.Data.Extensions
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    /// <summary>
    /// An entry of the tools menu: an external program started with its arguments, as the tools-menu file lists it.
    /// </summary>
    [XmlType("ToolsMenuExtension")]
    public sealed class ToolsMenuExtension
    {
        /// <summary>
        /// Initializes a new instance of the ToolsMenuExtension class (for the serializer).
        /// </summary>
        public ToolsMenuExtension()
            : this(string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ToolsMenuExtension class.
        /// </summary>
        /// <param name="name">The text of the menu entry.</param>
        /// <param name="fileName">The program to start; environment variables are expanded, and a relative path is taken
        /// from the application's folder.</param>
        /// <param name="arguments">The arguments of the program.</param>
        public ToolsMenuExtension(string name, string fileName, string arguments)
        {
            Name = name;
            FileName = fileName;
            Arguments = arguments;
        }

        /// <summary>
        /// Gets or sets the text of the menu entry.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the program to start, as the file gives it.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the arguments of the program.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets the full path of the program: environment variables expanded, a relative path taken from the
        /// application's folder; empty when no program is given.
        /// </summary>
        [XmlIgnore]
        public string AdaptedFileName
        {
            get
            {
                if (string.IsNullOrEmpty(FileName))
                {
                    return string.Empty;
                }
                string path = Environment.ExpandEnvironmentVariables(FileName);
                return Path.IsPathRooted(path) ? path : Path.Combine(Application.StartupPath, path);
            }
        }

        /// <summary>
        /// Gets the workspace the entry belongs to.
        /// </summary>
        [XmlIgnore]
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes the entry with its workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }
    }
}
