using Lantedor.Synergis.Windows.Data.Application;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// What the home page's About section shows of the client application.
    /// </summary>
    public class ClientApplicationData : PlatformApplicationData
    {
    }
}
