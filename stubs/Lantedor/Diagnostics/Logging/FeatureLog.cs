// Stand-in for the framework's feature logs (the framework assembly is not here): loggers named after a feature rather
// than a class.
namespace Lantedor.Diagnostics.Logging
{
    public static class FeatureLog
    {
        public static ILogger ArchiveViewingLimitation { get; } = new Core.Logger("Feature.ArchiveViewingLimitation");
    }
}
