// Stand-in for the framework (the framework assembly is not here): the object that carries a command out in place of the command's own handler (a monitor or a page).
namespace Lantedor.Workspace.Commands
{
    public interface ICommandThunk
    {
    }
}
