// Stand-in for the directory server's client API (not available here): what the engine offers its users.
namespace Lantedor.Sdk
{
    public interface IEngine
    {
        /// <summary>
        /// Whether the changes this application makes are told back to it as if another application made them.
        /// </summary>
        bool ViewLocalUpdatesAsRemote { get; set; }
    }
}
