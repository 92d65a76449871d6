// Stand-in for the framework (the framework assembly is not here): whether an entity runs, members as the code names them.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum RunningState
    {
        NotRunning,
        Running,
        Warning,
        Starting,
        Stopped,
        Unreachable
    }
}
