// Stand-in for the directory client's access point data (the framework assembly is not here): a camera attached to a
// video-verified access point, with the PTZ command sent to it.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ICameraPtzCommand
    {
        Guid Camera { get; }
    }
}
