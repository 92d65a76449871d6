// Stand-in for the map engine SDK (not available here): the kinds of map engines.
namespace Lantedor.Mapping.Interface
{
    public enum MappingType
    {
        Unknown,
        Esri
    }
}
