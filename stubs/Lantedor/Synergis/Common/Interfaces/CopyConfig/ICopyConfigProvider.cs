// Stand-in for the SDK's copy-configuration contract (the framework assembly is not here): copies the settings of one
// entity onto others.
namespace Lantedor.Synergis.Common.Interfaces.CopyConfig
{
    public interface ICopyConfigProvider
    {
    }
}
