// Stand-in for the framework (the framework assembly is not here): the remembered answer to a yes/no question: ask each time, or always answer.
namespace Lantedor.Workspace.Options
{
    public enum AskYesNo
    {
        Never,
        AlwaysYes,
        AlwaysNo
    }
}
