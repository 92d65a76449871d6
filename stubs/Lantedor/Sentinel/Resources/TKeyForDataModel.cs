// Stand-in for the framework's localized string table (not available here): the keys of the data model's texts.
namespace Lantedor.Sentinel.Resources
{
    public enum TKeyForDataModel
    {
        Any
    }
}
