// Stand-in for the SDK's enumeration (the framework assembly is not here): the size of an entity's icon.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ImageSize
    {
        Small,
        Medium,
        Large
    }
}
