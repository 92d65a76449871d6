// Stand-in for the tile framework's sequence contract (the framework assembly is not here): a sequence that another
// workstation drives, so the local sequencer leaves its cycling alone.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IRemoteSequenceableContent : ISequenceableContent
    {
    }
}
