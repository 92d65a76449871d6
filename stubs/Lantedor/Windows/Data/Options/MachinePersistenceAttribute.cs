// Stand-in for the UI framework's options persistence (the framework assembly is not here): the option is saved
// for every user of this machine.
namespace Lantedor.Windows.Data.Options
{
    public sealed class MachinePersistenceAttribute : PersistenceAttribute
    {
    }
}
