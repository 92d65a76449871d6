// Stand-in for the framework's event-log log target (the framework assembly is not here): the logger whose entries are
// meant for the system event log; here its lines go where every log line goes (see Core/Logger).
namespace Lantedor.Diagnostics.Logging.Targets
{
    public static class EventLogTarget
    {
        public static ILogger Logger { get; } = new Core.Logger("EventLog");
    }
}
