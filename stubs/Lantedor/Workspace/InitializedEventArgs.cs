// Stand-in for the framework (the framework assembly is not here): the workspace has been initialized.
using System;
namespace Lantedor.Workspace
{
    public class InitializedEventArgs : EventArgs
    {
    }
}
