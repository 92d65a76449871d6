// Stand-in for the tile framework's sequence contract (the framework assembly is not here): a content group that
// cycles through its contents.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface ISequenceableContent
    {
        /// <summary>
        /// Gets whether the sequence is cycling.
        /// </summary>
        bool IsRunning { get; }
    }
}
