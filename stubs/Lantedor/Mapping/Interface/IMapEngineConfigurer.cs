// Stand-in for the map engine SDK (not available here): one map server or map that an engine is configured with.
namespace Lantedor.Mapping.Interface
{
    public interface IMapEngineConfigurer
    {
        string Name { get; set; }

        bool IsInDesignMode { get; set; }

        void Initialize(string url, string userName, string password);
    }
}
