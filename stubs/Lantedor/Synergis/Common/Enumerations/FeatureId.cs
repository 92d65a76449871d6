// Stand-in for the framework's feature ids (the framework assembly is not here): the ids, as GUID strings, of the
// licensed features the code checks; FeatureAvailabilityManager answers from the licence whether they are on.
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class FeatureId
    {
        public const string LicensedFeatureEntityMaps = "{1B7E2C64-0D1F-4C2B-9E55-3A2F0C8D6E01}";

        public const string LicensedFeatureFunctionMacros = "{1B7E2C64-0D1F-4C2B-9E55-3A2F0C8D6E02}";

        public const string LicensedFeatureTileLayouts = "{1B7E2C64-0D1F-4C2B-9E55-3A2F0C8D6E03}";
    }
}
