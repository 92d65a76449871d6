// Stand-in for the SDK's configuration contract (the framework assembly is not here): a configuration page a plug-in adds.
namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface ICustomConfigPage : System.IDisposable
    {
    }
}
