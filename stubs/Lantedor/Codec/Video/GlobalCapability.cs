// Stand-in for the framework's hardware analysis (the framework assembly is not here): the hardware decoding
// capabilities of the machine.
namespace Lantedor.Codec.Video
{
    public enum GlobalCapability
    {
        FastDecoding = 0,
        FastEncoding = 1,
    }
}
