// Stand-in for the framework's hardware analysis (the framework assembly is not here): whether a decoder of a codec and
// size may be put on a GPU.
namespace Lantedor.Codec.Video
{
    public enum DecoderAllocationDecision
    {
        Allocated = 0,
        CodecNotSupported = 1,
        ResolutionNotSupported = 2,
        NotEnoughMemory = 3,
    }
}
