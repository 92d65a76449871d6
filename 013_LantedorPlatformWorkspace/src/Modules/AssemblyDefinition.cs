#region Using Directives

using System.Xml.Serialization;

#endregion

namespace Lantedor.Platform.Workspace.Modules
{
    /// <summary>
    /// Represents an assembly that the workspace loads, by its name (its file beside the program, without extension).
    /// </summary>
    public class AssemblyDefinition
    {
        /// <summary>
        /// Gets or sets the name of the assembly.
        /// </summary>
        [XmlAttribute("AssemblyName")]
        public string AssemblyName { get; set; }
    }
}
