/*
 * Top node of the remote tree, standing for the server itself; its children are drives rather than
 * folders. Drives are requested once, while the dummy child is still present, with
 * LoadingCountdown set to 1 and brought back to 0 by SetDrives or by the failure path.
 * LoadChildrens also passes a path list as the request's async state, so OnDrivesReceived gets it
 * back and SetDrives can open the matching drive, which then carries on down the path. LoadRoot
 * instead builds a fixed chain that starts with one drive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// A remote server instance item. Will identify drive.
    /// </summary>
    public class RemoteServer : RemoteItem
    {
        /// <summary>
        /// Dependency LoadingCountdownProperty
        /// </summary>
        public static readonly DependencyProperty LoadingCountdownProperty = DependencyProperty.Register("LoadingCountdown", typeof(int), typeof(RemoteServer), new PropertyMetadata(0));
        /// <summary>
        /// Gets or sets the loading count down.
        /// </summary>
        /// <value>The loading count down.</value>
        public int LoadingCountdown
        {
            get { return (int)GetValue(LoadingCountdownProperty); }
            set { SetValue(LoadingCountdownProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is root.
        /// </summary>
        /// <value><c>true</c> if this instance is root; otherwise, <c>false</c>.
        /// </value>
        public override bool IsRoot { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServer"/> class.
        /// </summary>
        /// <param name="server">The server it was retrived from.</param>
        public RemoteServer(IServerInformationService server)
            : base(null, server, true)
        {
            Image = ImageProvider.GetImageSource((Images.SmallImage)468);
            ItemType = "Server";
        }

        /// <summary>
        /// Load the children.
        /// </summary>
        /// <returns>an enumerator</returns>
        public override IEnumerator<IContinuation> LoadChildren()
        {
            // Only the first load queries the server; once the dummy is gone, later calls return
            // at once. No async state is passed, so no path is preselected.
            if (HasDummyChild)
            {
                yield return Dispatcher.Switch();

                Content.Clear();
                LoadingCountdown = 1;
                var ar = new AsyncContinuation();
                Server.BeginGetDrives(ar.Callback, null);
                yield return ar;

                var odrCall = Callflow.CreateContinuation(OnDrivesReceived(ar.CallbackValue));
                yield return odrCall;
                odrCall.EndContinuation();
            }
            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Load the chidren and inform the enumerator once it's done.
        /// </summary>
        /// <returns>an enumerator</returns>
        public override IEnumerator<IContinuation> LoadChildrens(List<string> path)
        {
            if (HasDummyChild)
            {
                yield return Dispatcher.Switch();

                Content.Clear();
                LoadingCountdown = 1;
                var ar = new AsyncContinuation();
                // Unlike LoadChildren, the path rides along as the request's async state and comes
                // back in OnDrivesReceived.
                Server.BeginGetDrives(ar.Callback, path);
                yield return ar;

                var odrCall = Callflow.CreateContinuation(OnDrivesReceived(ar.CallbackValue));
                yield return odrCall;
                odrCall.EndContinuation();
            }
            else
            {
                // Drives are already loaded, so the path walk goes straight through the existing
                // drive children.
                var c = Callflow.CreateContinuation(PreloadSubdirectories(path));
                yield return c;
                c.EndContinuation();
            }
            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Loads the root element in this instance from the references.
        /// </summary>
        /// <param name="items">The items.</param>
        public override void LoadRoot(List<string> items)
        {
            if (items != null && items.Count > 0)
            {
                Children.Clear();
                Content.Clear();
                HasRootChilds = true;
                var child = new RemoteDrive(this, Server);
                child.Name = items[0];
                // The drive keeps the raw list entry as both Name and FullName, whereas SetDrives
                // shortens Name through PathHelper.GetDriveName.
                child.FullName = items[0];
                child.IsRoot = true;
                child.IsSelected = true;
                // The list is consumed here; the rest goes to the drive, which builds the folders
                // beneath it.
                items.RemoveAt(0);
                Children.Add(child);
                child.LoadRoot(items);
            }
        }
        /// <summary>
        /// Method called when drives are received from a server.
        /// </summary>
        /// <param name="ar">Async result to use when inserting the content.</param>
        /// <returns>an enumerator</returns>
        private IEnumerator<IContinuation> OnDrivesReceived(IAsyncResult ar)
        {
            yield return Dispatcher.Switch();

            IEnumerable<DriveItemInfo> driveList = null;
            List<string> path = null;
            try
            {
                driveList = Server.EndGetDrives(ar);
                // Read back from the state set in LoadChildrens. It is null when the load came
                // from LoadChildren or when EndGetDrives threw first.
                path = ar.AsyncState as List<string>;
            }
            catch (Exception)
            {
                // A failed request still brings the countdown down to zero.
                LoadingCountdown--;
            }

            // Removes the dummy only after a successful request, so a later expand retries the
            // drive request.
            if (HasDummyChild && driveList != null)
                Children.Clear();

            if (driveList != null)
            {
                var c = Callflow.CreateContinuation(SetDrives(driveList, path));
                yield return c;
                c.EndContinuation();
            }
            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Sets all the remote drives to the server.
        /// </summary>
        /// <param name="list">Drive list.</param>
        /// <param name="path">RemoteServer location to take info from</param>
        /// <returns>an enumerator</returns>
        private IEnumerator<IContinuation> SetDrives(IEnumerable<DriveItemInfo> list, List<string> path)
        {
            yield return Dispatcher.Switch();

            // The single count is cleared before any drives are added.
            LoadingCountdown--;
            foreach (DriveItemInfo item in list)
            {
                RemoteDrive child = new RemoteDrive(this, Server);
                // Fixed, CDRom and Removable drives get their own image; no image is assigned here
                // for other types.
                switch (item.DriveType)
                {
                    case DriveType.Fixed:
                        child.Image = ImageProvider.GetImageSource((Images.SmallImage)120);
                        break;
                    case DriveType.CDRom:
                        child.Image = ImageProvider.GetImageSource((Images.SmallImage)145);
                        break;
                    case DriveType.Removable:
                        child.Image = ImageProvider.GetImageSource((Images.SmallImage)394);
                        break;
                }
                // Each entry is cast to DiskSpaceItemInfo to get its name, so an entry of any
                // other type throws InvalidCastException.
                var name = ((DiskSpaceItemInfo)item).Name;
                child.Name = PathHelper.GetDriveName(name);
                child.FullName = ((DiskSpaceItemInfo)item).Name;
                Children.Add(child);
                Content.Add(child);
            }

            // Opens the drive named by path[0], if there is one; path is null when no preselection
            // was asked for.
            var c = Callflow.CreateContinuation(PreloadSubdirectories(path));
            yield return c;
            c.EndContinuation();

            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Loads the subdirectories.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>an enumerator</returns>
        private IEnumerator<IContinuation> PreloadSubdirectories(List<string> path)
        {
            // Same walk as in RemoteFolder, but over drives. path[0] must equal the drive's
            // display Name from GetDriveName, ignoring case, and only children that are
            // RemoteFolder instances are followed.
            if (path != null)
            {
                if (path.Count > 0)
                {
                    foreach (RemoteItem item in Children)
                    {
                        String pathItem = path[0];
                        String itemName = item.Name.ToLower();

                        if (pathItem.ToLower() == itemName && item is RemoteFolder)
                        {
                            yield return Dispatcher.Switch();

                            var folder = item as RemoteFolder;
                            path.RemoveAt(0);
                            this.IsSelected = true;
                            // Expands and selects the server node; the matched drive then loads
                            // with the rest of the path and continues from its own listing.
                            this.IsExpanded2 = true;

                            var c = Callflow.CreateContinuation(folder.LoadChildrens(path));
                            yield return c;
                            c.EndContinuation();
                            break;
                        }
                    }
                }
                else
                {
                    // An empty path means the server itself is the target.
                    this.IsSelected = true;
                }
            }
            yield return new CallFlowReturn();
        }
    }
}
