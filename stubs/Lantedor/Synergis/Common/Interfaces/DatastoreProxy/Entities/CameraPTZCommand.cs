// Stand-in for the directory client's access point data (the framework assembly is not here): a camera attached to a
// video-verified access point.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class CameraPTZCommand : ICameraPtzCommand
    {
        public CameraPTZCommand(Guid camera)
        {
            Camera = camera;
        }

        public Guid Camera { get; }
    }
}
