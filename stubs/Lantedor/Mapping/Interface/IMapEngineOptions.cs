// Stand-in for the map engine SDK (not available here): a map engine whose options the user saves in the workspace
// options, as bytes.
namespace Lantedor.Mapping.Interface
{
    public interface IMapEngineOptions
    {
        void LoadOptions(byte[] options);
    }
}
