// Stand-in for the framework's enumeration (the framework assembly is not here): CommandGesturesType, members as the code names them.

namespace Lantedor.Workspace.Commands
{
    [System.Flags]
    public enum CommandGesturesType
    {
        ButtonToolbar = 1,
        Context = 2,
        Keyboard = 4,
        MenuToolbar = 8
    }
}
