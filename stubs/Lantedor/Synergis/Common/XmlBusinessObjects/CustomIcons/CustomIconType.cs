// Stand-in for the framework (the framework assembly is not here): where a custom icon comes from.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.CustomIcons
{
    public enum CustomIconType
    {
        Image,
        Custom
    }
}
