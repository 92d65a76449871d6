// Stand-in for the WPF toolkit (the framework assembly is not here): where a bubble popup opens relative to its target.
namespace Lantedor.Windows.Controls
{
    public enum BubblePosition
    {
        Above,
        Below,
        Left,
        Right
    }
}
