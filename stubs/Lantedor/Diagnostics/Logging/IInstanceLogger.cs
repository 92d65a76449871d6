// Stand-in for the framework's logging API (not available here): the logger of one object (GlobalLogManager.CreateInstanceLogger).
namespace Lantedor.Diagnostics.Logging
{
    public interface IInstanceLogger : ILogger
    {
    }
}
