// Stand-in for the SDK's routed actions (the framework assembly is not here): a PTZ command sent to a camera.
using System;

namespace Lantedor.Synergis.Routables.Actions
{
    public interface IPtzCommand
    {
        Guid Camera { get; }
    }
}
