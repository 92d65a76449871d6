// Stand-in for the framework's enumerations (the framework assembly is not here): the map service a licence grants
// for mapping and geocoding (0: none).
namespace Lantedor.Sentinel.Common.Enumerations
{
    public enum MapEngine
    {
        None = 0,
        Bing = 1
    }
}
