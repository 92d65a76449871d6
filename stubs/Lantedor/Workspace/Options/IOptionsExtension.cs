// Stand-in for the framework (the framework assembly is not here): a named group of user options (a module's options), read and written by key.
namespace Lantedor.Workspace.Options
{
    public interface IOptionsExtension : IDependencyPropertyContainer
    {
        string Name { get; }

        /// <summary>
        /// The value of an option of the group, null when the group has none of that key.
        /// </summary>
        new object this[string key] { get; set; }

        /// <summary>
        /// The name of the group in saved and exported options.
        /// </summary>
        string InternalName { get; }

        /// <summary>
        /// Called before an import writes the options of the group, and after (EndImport).
        /// </summary>
        void BeginImport();

        void EndImport();

        /// <summary>
        /// The dependency property that holds the option of that name, or null when the option is a plain property.
        /// </summary>
        System.Windows.DependencyProperty GetDependencyProperty(string name);
    }
}
