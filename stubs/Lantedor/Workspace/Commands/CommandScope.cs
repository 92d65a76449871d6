// Stand-in for the framework's enumeration (the framework assembly is not here): CommandScope, members as the code names them.

namespace Lantedor.Workspace.Commands
{
    public enum CommandScope
    {
        None,
        AccessPoint,
        Action,
        Content,
        Element,
        EntityBrowser,
        Invalid,
        Monitor,
        OpenedTask,
        Page,
        View,
        Workspace
    }
}
