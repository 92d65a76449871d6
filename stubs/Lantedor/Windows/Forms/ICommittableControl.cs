// Stand-in for the UI framework's contract (the framework assembly is not here): a control whose edits are committed or
// rolled back.
namespace Lantedor.Windows.Forms
{
    public interface ICommittableControl
    {
    }
}
