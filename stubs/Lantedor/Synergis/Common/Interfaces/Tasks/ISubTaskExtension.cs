// Stand-in for the SDK's task contract (the framework assembly is not here): a sub-kind of a task (a sub-task or an
// entity type the task opens on).
namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    public interface ISubTaskExtension
    {
        string Name { get; }

        object Tag { get; }
    }
}
