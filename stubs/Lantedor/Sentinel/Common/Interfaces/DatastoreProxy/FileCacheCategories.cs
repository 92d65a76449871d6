// Stand-in for the framework (the framework assembly is not here): the categories of the files the directory keeps for entities.
namespace Lantedor.Sentinel.Common.Interfaces.DatastoreProxy
{
    public enum FileCacheCategories
    {
        System,
        CustomField,
        TilePlugin
    }
}
