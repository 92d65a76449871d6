// Stand-in for the WPF data toolkit (the framework assembly is not here): a node of a tree, which knows its parent.
namespace Lantedor.Windows.Data
{
    public interface ITreeNode<T>
    {
        T Parent { get; }
    }
}
