/*
 * Treats a drive as a remote folder, calling the base constructor with true and labelling the item
 * "Drive".
 */
namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Common.Interfaces.Services;

    public class RemoteDrive : RemoteFolder
    {
        public RemoteDrive(RemoteItem parent, IServerInformationService server) : base(parent, server, true)
        {
            base.ItemType = "Drive";
        }
    }
}
