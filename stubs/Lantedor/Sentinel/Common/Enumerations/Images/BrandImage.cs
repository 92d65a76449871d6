// Stand-in for the framework's image catalogue keys (the framework assembly is not here): BrandImage, members as the code names them; ImageProvider resolves them.

namespace Lantedor.Sentinel.Common.Enumerations.Images
{
    public enum BrandImage
    {
        AutoVu,
        BrandImage7,
        BrandImage8,
        BrandImage9,
        MetroMissionControl,
        PlanManager
    }
}
