// Stand-in for the directory server's client API (not available here): one step of a camera sequence.
using System;

namespace Lantedor.Sdk.Entities
{
    public class CameraSequenceItem
    {
        public CameraSequenceItem(Guid camera)
        {
            Camera = camera;
        }

        public Guid Camera { get; }
    }
}
