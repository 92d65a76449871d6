using System;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// Names, in an assembly, the resource dictionary (a xaml page of the assembly) that holds the templates of its
    /// fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class FieldResourcesAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldResourcesAttribute"/> class.
        /// </summary>
        /// <param name="location">The path of the resource dictionary in the assembly, e.g. "Resources/Fields.xaml".</param>
        public FieldResourcesAttribute(string location)
        {
            Location = location;
        }

        /// <summary>
        /// Gets the path of the resource dictionary in the assembly.
        /// </summary>
        public string Location { get; }
    }
}
