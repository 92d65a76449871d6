// Stand-in for the framework's enumerations (the framework assembly is not here): where recorded video comes from.
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum OriginType
    {
        Undefined = 0,
        Unknown,
        UnitReplacement,
        ArchiveConsolidation,
    }
}
