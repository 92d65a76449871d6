// Stand-in for the framework's hardware analysis (the framework assembly is not here): whether one capability is there.
namespace Lantedor.Codec.Video
{
    public class Capability
    {
        public Capability(bool available)
        {
            Available = available;
        }

        public bool Available { get; }
    }
}
