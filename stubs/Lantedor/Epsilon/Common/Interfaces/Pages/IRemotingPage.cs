// Stand-in for the client shell's page contract (the host framework is not here): a page that shows what another
// workstation drives, so its tiles leave their sequences to it.
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IRemotingPage
    {
    }
}
