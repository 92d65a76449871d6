// Stand-in for the framework's feature catalogue (the framework assembly is not here): the ids of the product's
// features, one field each, described by FeatureAttributes. The catalogue's entries are the maker's and are not
// here, so it lists none and the feature management page offers only the features its own code names.
namespace Lantedor.Synergis.Common.Config.Privileges
{
    public static class FeaturesGuid
    {
    }
}
