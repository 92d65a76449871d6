/*
 * Describes a plug-in module for XML serialization. A Module root element holds the inherited
 * assembly fields, and each Report and Task child element is read into its list as an assembly
 * definition. The module file reference is kept out of the XML.
 */
#region Using Directives

using System.Collections.Generic;
using System.Xml.Serialization;

#endregion

namespace Lantedor.Platform.Workspace.Modules
{
    /// <summary>
    /// Represents module.
    /// </summary>
    [XmlRoot("Module")]
    public class ModuleAssemblyDefinition : AssemblyDefinition
    {
        /// <summary>
        /// Gets or sets the <see cref="ModuleFile">module file</see>.
        /// </summary>
        [XmlIgnore]
        public ModuleFile Module { get; set; }

        /// <summary>
        /// Gets or sets the reports.
        /// </summary>
        [XmlElement("Report")]
        public List<AssemblyDefinition> Reports { get; set; }

        /// <summary>
        /// Gets or sets the tasks.
        /// </summary>
        [XmlElement("Task")]
        public List<AssemblyDefinition> Tasks { get; set; }

        /// <summary>
        /// Shows the module by its inherited AssemblyName, so lists and logs display the assembly
        /// name rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return AssemblyName;
        }
    }
}
