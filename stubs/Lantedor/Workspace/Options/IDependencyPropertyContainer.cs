// Stand-in for the workspace host's options contract (the host framework is not here): holds the values of options.
namespace Lantedor.Workspace.Options
{
    public interface IDependencyPropertyContainer
    {
        /// <summary>
        /// The value of an option, by its name; null when the option was never set.
        /// </summary>
        object this[string name] { get; set; }

        /// <summary>
        /// Calls <paramref name="callback"/> each time the named option's value changes.
        /// </summary>
        void RegisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback);

        void UnregisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback);
    }
}
