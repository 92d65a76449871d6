/*
 * Lazily lists one remote folder: when expanded, or after its file filter changes, it asks the
 * server for files and subdirectories at the same time. Non-system subfolders go into Children and
 * Content, and visible files that pass the FileType pattern go into Content only. LoadingCountdown
 * starts at 2 and each result handler takes one off, so IsLoading ends when both answers are in. A
 * path list given to LoadChildrens is stored and, once subfolders arrive, consumed one segment at
 * a time to open the tree down to a preselected folder. All changes to collections and bound
 * properties run after switching to the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
	using Images = Lantedor.Sentinel.Common.Enumerations.Images;

	/// <summary>
	/// A folder item, which may contain other folders or files.
	/// </summary>
	public class RemoteFolder : RemoteItem
	{
		/// <summary>
		/// Dependency property for the number of count downs left until the folder is loaded.
		/// </summary>
		public static readonly DependencyProperty LoadingCountdownProperty = DependencyProperty.Register("LoadingCountdown",
			typeof(int),
			typeof(RemoteFolder),
			new PropertyMetadata(0));

		/// <summary>
		/// The current count down until the folder is loaded.
		/// </summary>
		public int LoadingCountdown
		{
			get
			{
				return (int)GetValue(LoadingCountdownProperty);
			}
			internal set
			{
				SetValue(LoadingCountdownProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is root.
		/// </summary>
		/// <value><c>true</c> if this instance is root; otherwise, <c>false</c>.
		/// </value>
		public override bool IsRoot { get; set; }

		/// <summary>
		/// Pattern such as *.jpg that SetSubFiles applies; null or empty means no filtering.
		/// </summary>
		private string m_fileType;
		/// <summary>
		/// Set when FileType really changes, which lets LoadChildrens reload a folder that no
		/// longer holds the dummy; cleared when a load starts.
		/// </summary>
		private bool m_hasFileTypeChanged;
		/// <summary>
		/// Path segments still to open below this folder. The same list object is passed down and
		/// shortened by PreloadSubdirectories.
		/// </summary>
		private List<string> m_path;

		// Indicates whether the children loading is in progress already, preventing multiple loading at the same instant. 
		private bool m_isLoadChildrenInitiated;

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteFolder"/> class.
		/// </summary>
		/// <param name="parent">RemoteItem</param>
		/// <param name="server">Server to request the files on.</param>
		/// <param name="mayHaveChilds">Whether it may have childs.</param>
		public RemoteFolder(RemoteItem parent,
			IServerInformationService server,
			bool mayHaveChilds)
			: base(parent, server, mayHaveChilds)
		{
			Image = ImageProvider.GetImageSource((Images.SmallImage)218);
			ItemType = "Folder";
		}

		/// <summary>
		/// Load the children.
		/// </summary>
		/// <returns>an enumerator</returns>
		public override IEnumerator<IContinuation> LoadChildren()
		{
			// Starts LoadChildrens as its own continuation and returns without waiting for it, so
			// a caller awaiting LoadChildren sees it finish before the listing arrives.
			Callflow.CreateContinuation(LoadChildrens(null));
			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Load the chidren and inform the enumerator once it's done.
		/// </summary>
		/// <returns>an enumerator</returns>
		public override IEnumerator<IContinuation> LoadChildrens(List<string> path)
		{
			// Prevent loading in progress.
			lock (this)
			{
				// A null path keeps any path stored by an earlier call.
				if (path != null)
					m_path = path;

				// Loads only while the dummy is still the sole child or the filter has changed,
				// and never while another load of this folder is running; for example, a second
				// expand during a load ends here.
				bool proceed = (m_hasFileTypeChanged || HasDummyChild) && !m_isLoadChildrenInitiated;
				if (proceed)
				{
					m_isLoadChildrenInitiated = true;
					m_hasFileTypeChanged = false;
				}
				else
					yield break;
			}

			// Children, Content and the LoadingCountdown dependency property are bound to the UI,
			// so everything from here on runs on the Dispatcher thread.
			yield return Dispatcher.Switch();

			// Clearing also drops the dummy, so HasDummyChild is false from here on.
			Children.Clear();
			Content.Clear();

			// One count is for the file listing and one for the directory listing; SetSubFiles and
			// SetSubdirectories, or the catch blocks on failure, each take one off.
			LoadingCountdown = 2;
			string folderPath = PathHelper.GetPath(FullName);
			var getFileCb = new AsyncContinuation();
			var getDirCb = new AsyncContinuation();
			// Both requests go out before either is awaited, so they run concurrently; no async
			// state is passed with them.
			try
			{
				Server.BeginGetFiles(folderPath,
					getFileCb.Callback,
					null);

				Server.BeginGetDirectories(folderPath,
					getDirCb.Callback,
					null);
			}
			catch (Exception)
			{
				LoadingCountdown = 0;
				Children.Add(DummyChild);
				lock (this)
				{
					m_isLoadChildrenInitiated = false;
				}
				throw;
			}

			// Directories are awaited first and their handler is started before waiting for files,
			// so subfolders can be added while the file listing is still outstanding.
			yield return getDirCb;

			var odrCall = Callflow.CreateContinuation(OnDirectoriesReceived(getDirCb.CallbackValue));
			yield return getFileCb;

			var ofrCall = Callflow.CreateContinuation(OnFilesReceived(getFileCb.CallbackValue));
			yield return odrCall;

			yield return ofrCall;

			odrCall.EndContinuation();
			ofrCall.EndContinuation();

			lock (this)
			{
				// Reset on completion so a later expand or filter change can start a new load.
				m_isLoadChildrenInitiated = false;
			}

			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Loads the root element in this instance from the references.
		/// </summary>
		/// <param name="items">The items.</param>
		public override void LoadRoot(List<string> items)
		{
			// Builds a chain with one child per level. For example, with FullName "C:" and items
			// ["Windows","Temp"], this folder gets child "Windows" with FullName "C:" plus
			// separator plus "Windows", and that child gets "Temp". The caller's list is emptied
			// along the way, and a null or empty list ends the chain.
			if (items != null && items.Count > 0)
			{
				Children.Clear();
				Content.Clear();
				HasRootChilds = true;
				// Passing false leaves the new folder without the dummy, so expanding it does not
				// start a server load unless FileType changes.
				var item = new RemoteFolder(this, Server, false);
				item.Name = items[0];
				item.FullName = FullName + Path.DirectorySeparatorChar + item.Name;
				item.IsRoot = true;
				item.IsSelected = true;
				items.RemoveAt(0);
				Children.Add(item);
				item.LoadRoot(items);
			}
		}

		/// <summary>
		/// Loads the subdirectories.
		/// </summary>
		/// <param name="path">The path.</param>
		public IEnumerator<IContinuation> PreloadSubdirectories(List<string> path)
		{
			// Null means there is nothing to preselect; an empty list means this folder is the
			// target and is only selected.
			if (path != null)
			{
				if (path.Count > 0)
				{
					foreach (RemoteItem item in Children)
					{
						string pathItem = path[0];

						// Compares the name with path[0] case-insensitively; only children that
						// are RemoteFolder instances can be followed.
						if (pathItem.ToLower() == item.Name.ToLower() && item is RemoteFolder)
						{
							yield return Dispatcher.Switch();

							var folder = item as RemoteFolder;
							// Removes the matched head before loading the child. The child stores
							// the shortened list as its m_path and continues from
							// SetSubdirectories once its own listing arrives.
							path.RemoveAt(0);
							this.IsSelected = true;
							// Setting IsExpanded2 also sets it on every ancestor through the
							// parent chain.
							this.IsExpanded2 = true;

							var c = Callflow.CreateContinuation(folder.LoadChildrens(path));
							yield return c;
							c.EndContinuation();
							// Only the first matching child is followed.
							break;
						}
					}
				}
				else
				{
					this.IsSelected = true;
				}
			}
			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Reload this instance.
		/// </summary>
		public virtual IEnumerator<IContinuation> Reload()
		{
			// Resets the folder to its unloaded state; putting the dummy back makes HasDummyChild
			// true so LoadChildrens will proceed.
			yield return Dispatcher.Switch();

			LoadingCountdown = 2;

			Children.Clear();
			Content.Clear();
			Children.Add(DummyChild);

			// LoadChildren only launches the load, so this wait ends before the new listing is in.
			var c = Callflow.CreateContinuation(LoadChildren());
			yield return c;
			c.EndContinuation();

			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is loading.
		/// </summary>
		/// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
		public bool IsLoading
		{
			// True from the start of a load until both listings, or their failure paths, have
			// taken one off the count.
			get { return LoadingCountdown > 0; }
		}

		/// <summary>
		/// Gets or sets the type of the file that will be displayed.
		/// E.g. *.jpeg, *.jpg, etc. OR * (for all type of codecs).
		/// </summary>
		public String FileType
		{
			get { return m_fileType; }
			set
			{
				// Only a real change marks the folder for reload, and nothing is reloaded here;
				// the new pattern takes effect on the next LoadChildrens call.
				if (m_fileType != value)
				{
					m_fileType = value;
					m_hasFileTypeChanged = true;
				}
			}
		}

		/// <summary>
		/// Method called when files are received from a server.
		/// </summary>
		/// <param name="ar">Async result to use when inserting the content.</param>
		/// <returns>an enumerator</returns>
		public IEnumerator<IContinuation> OnFilesReceived(IAsyncResult ar)
		{
			yield return Dispatcher.Switch();

			try
			{
				// A failed request throws from EndGetFiles, and the catch still takes one off
				// LoadingCountdown so IsLoading can clear.
				var fileList = Server.EndGetFiles(ar);
				var path = ar.AsyncState as List<string>;
				SetSubFiles(fileList, path);
			}
			catch (Exception)
			{
				LoadingCountdown--;
			}

			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Method called when directories are received from a server.
		/// </summary>
		/// <param name="ar">Async result to use when inserting the content.</param>
		/// <returns>an enumerator</returns>
		public IEnumerator<IContinuation> OnDirectoriesReceived(IAsyncResult ar)
		{
			// Stays null when EndGetDirectories throws, and then no subfolders are added.
			IEnumerable<DirectoryItemInfo> directoryList = null;

			yield return Dispatcher.Switch();

			// Get information
			try
			{
				directoryList = Server.EndGetDirectories(ar);
			}
			catch (Exception)
			{
				LoadingCountdown--;
			}

			if (directoryList != null)
			{
				// Any exception that EndContinuation raises for the SetSubdirectories run is
				// caught below and counted down.
				var c = Callflow.CreateContinuation(SetSubdirectories(directoryList));
				yield return c;
				{
					try
					{
						c.EndContinuation();
					}
					catch (Exception)
					{
						LoadingCountdown--;
					}
				}
			}
			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Sets all the remote directories to the folder.
		/// </summary>
		/// <param name="directoryList">Directory list.</param>
		/// <returns>an enumerator</returns>
		private IEnumerator<IContinuation> SetSubdirectories(IEnumerable<DirectoryItemInfo> directoryList)
		{
			yield return Dispatcher.Switch();

			// Counts the directory listing as done before any items are added.
			LoadingCountdown--;
			foreach (var directory in directoryList)
			{
				// Entries with the System attribute are skipped.
				if ((directory.Attributes & FileAttributes.System) != FileAttributes.System)
				{
					// Passing true gives each new folder the dummy child, so it shows an expander
					// and loads its own contents only when expanded.
					var item = new RemoteFolder(this, Server, true);
					item.Name = directory.Name;
					item.FullName = directory.FullName;
					Children.Add(item);
					// Folders go into both collections: Children feeds the tree and Content the
					// listing of this folder.
					Content.Add(item);
				}
			}

			// Asks WPF to re-evaluate CanExecute on its commands, since the folder contents
			// changed.
			CommandManager.InvalidateRequerySuggested();

			// Continues a pending path preselection into the new subfolders, once; with m_path
			// null this simply returns.
			var pending = m_path;
			m_path = null;
			var c = Callflow.CreateContinuation(PreloadSubdirectories(pending));
			yield return c;
			c.EndContinuation();

			yield return new CallFlowReturn();
		}

		/// <summary>
		/// Sets the name you wish to use as comparer (via IComparer)
		/// </summary>
		protected override void SetSortingName()
		{
			// For example, Name "Docs" gives SortingName "0Docs".
			SortingName = "0" + Name;
		}

		/// <summary>
		/// Sets all the remote file to the folder.
		/// </summary>
		/// <param name="list">File list.</param>
		/// <param name="path">RemoteServer location to take info from</param>
		protected void SetSubFiles(IEnumerable<FileItemInfo> list, List<string> path)
		{
			var regex = GetRegex(FileType);

			foreach (var file in list)
			{
				if ((file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					// With no pattern, every non-hidden file is kept; otherwise the regex from
					// GetRegex must match the file's Extension.
					if (regex == null || regex.IsMatch(file.Extension))
					{
						var item = new RemoteFile(this, Server)
						{
							Name = file.Name,
							FullName = file.FullName,
							Size = file.Length,
							ItemType = file.Extension,
							Image = ImageProvider.GetFileExtensionIcon("a" + file.Extension)
						};
						// Files go only into Content; Children is typed for folders and holds just
						// the tree.
						Content.Add(item);
					}
				}
			}

			// Counts the file listing as done.
			LoadingCountdown--;

			System.Windows.Input.CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Gets the regex depending on the file type
		/// </summary>
		/// <param name="fileType">The file type (i.e: *.jpeg)</param>
		/// <returns>The matching regular expression as a String</returns>
		private static Regex GetRegex(string fileType)
		{
			// Setup for case-insensitive.
			if (String.IsNullOrEmpty(fileType) || fileType == "*")
				return null;
			// Builds an anchored, case-insensitive pattern from a name.extension wildcard.
			StringBuilder regex = new StringBuilder();
			regex.Append("^" + "(?i)");

			String[] split = fileType.Split(new Char[] { '.' });
			// For example, "*.jpg" splits into ["*","jpg"] and yields ^(?i).*\.(jpg)$, which
			// matches ".JPG" as well as "photo.jpg".
			if (split.Length == 2)
			{
				if (split[0] == "*")
					regex.Append(".*");
				else
					regex.Append("(" + split[0] + ")");
				regex.Append("\\.");
				if (split[1] == "*")
					regex.Append(".*");
				else
					regex.Append("(" + split[1] + ")");
			}
			regex.Append("$");
			return new Regex(regex.ToString());
		}
	}
}
