using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Keeps the directory proxy the application plays its sounds for.
    /// </summary>
    public static class AudioHelper
    {
        /// <summary>
        /// Gets the directory proxy given to <see cref="Initialize"/>.
        /// </summary>
        public static IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Initializes the helper with the application's directory proxy.
        /// </summary>
        public static void Initialize(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }
    }
}
