// Stand-in for the UI framework's contract (the framework assembly is not here): a page of a tab control.
namespace Lantedor.Windows.Forms
{
    public interface ITabPage
    {
    }
}
