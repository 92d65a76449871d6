// Stand-in for the tile framework's content contract (the framework assembly is not here): anything a tile can be given
// to show, a single content or a group of them; the type store scans the assemblies for its implementations.
namespace Lantedor.Synergis.Common.Interfaces.Contents
{
    public interface IContent
    {
    }
}
