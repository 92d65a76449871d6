// Stand-in for the UI framework's contract (the framework assembly is not here): the group a tab page belongs to.
namespace Lantedor.Windows.Forms
{
    public interface ITabGroup
    {
    }
}
