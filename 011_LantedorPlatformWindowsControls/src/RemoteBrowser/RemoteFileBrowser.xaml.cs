/*
 * Shows a modal picker for a path on a connected server, and returns the chosen path through
 * SelectedPath after setting DialogResult. Every existence check and folder creation goes through
 * the server service, while the tree, list and breadcrumb all follow the CurrentFolder property.
 * Changing that property starts a coroutine that applies the file filter, loads the folder's
 * children, syncs the breadcrumb and expands the tree down to the folder. Startup work runs on a
 * thread-pool thread, which walks up from the starting folder until it finds one that exists and
 * then posts navigation back to the dispatcher. Selection state lives in SelectedItemName and
 * IsSelectionValid, and the Select button only confirms after it checks the path again on the
 * server.
 */
using Lantedor.Concurrency;
using Lantedor.Data;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser {
	/// <summary>
	/// Interaction logic for RemoteFileBrowser.xaml
	/// </summary>
	public partial class RemoteFileBrowser : OnlineWindow {
		/// <summary>
		/// Every DirectoryExists, FileExists and CreateDirectory call goes through this service; it
		/// is never reassigned after construction.
		/// </summary>
		private readonly IServerInformationService m_server;
		/// <summary>
		/// Limits navigation: the starting-folder walk stops here, and NavigateToPath rejects any
		/// path that is not this folder or inside it.
		/// </summary>
		private readonly string m_rootPath = string.Empty;

		public static readonly DependencyProperty AllowFolderCreationProperty =
			DependencyProperty.Register("AllowFolderCreation", typeof(bool), typeof(RemoteFileBrowser), new PropertyMetadata(true));

		/// <summary>
		/// FileFilters and RootItem are set before LoadRoot and InitializeComponent. The combo box
		/// binding then finds the all-files entry at index 0, and the posted startup callbacks find
		/// a root. Those callbacks go through BeginInvoke, so they run only after this constructor
		/// has returned to the dispatcher loop.
		/// </summary>
		public RemoteFileBrowser(IServerInformationService server, string startingFolder, string rootPath) {
			m_server = server;
			m_rootPath = rootPath;
			FileFilters = new ObservableCollection<FileTypeItem>();
			FileFilters.Add(new FileTypeItem(TLanguage.GetString(1999), "*.*"));

			RootItem = new RemoteServer(m_server);
			// The root node has an empty name and path, and IsRoot makes SelectItem treat it as
			// unselectable.
			RootItem.Name = string.Empty;
			RootItem.FullName = string.Empty;
			RootItem.IsRoot = true;

			LoadRoot(startingFolder);
			InitializeComponent();
			FlowDirection = TLanguage.CultureFlowDirection;
		}

		public bool AllowFolderCreation {
			get { return (bool)GetValue(AllowFolderCreationProperty); }
			set { SetValue(AllowFolderCreationProperty, value); }
		}

		/// <summary>
		/// Any change runs OnPropertyCurrentFolderChanged, which is how tree clicks, list
		/// double-clicks and folder creation all trigger loading.
		/// </summary>
		public static readonly DependencyProperty CurrentFolderProperty =
			DependencyProperty.Register("CurrentFolder", typeof(RemoteFolder), typeof(RemoteFileBrowser), new PropertyMetadata(null, OnPropertyCurrentFolderChanged));

		public RemoteFolder CurrentFolder {
			get { return (RemoteFolder)GetValue(CurrentFolderProperty); }
			set { SetValue(CurrentFolderProperty, value); }
		}

		public ObservableCollection<FileTypeItem> FileFilters { get; private set; }

		public static readonly DependencyProperty IsSelectionValidProperty =
			DependencyProperty.Register("IsSelectionValid", typeof(bool), typeof(RemoteFileBrowser), new PropertyMetadata(false));

		public static readonly DependencyProperty RootItemProperty =
			DependencyProperty.Register("RootItem", typeof(RemoteItem), typeof(RemoteFileBrowser), new PropertyMetadata(null));

		public static readonly DependencyProperty RootNameProperty =
			DependencyProperty.Register("RootName", typeof(string), typeof(RemoteFileBrowser), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty SelectedItemNameProperty =
			DependencyProperty.Register("SelectedItemName", typeof(string), typeof(RemoteFileBrowser), new PropertyMetadata(string.Empty));

		/// <summary>
		/// With Files, confirming needs a typed or clicked file name; with Folders, the current
		/// folder itself is the answer.
		/// </summary>
		public static readonly DependencyProperty SelectionTypeProperty =
			DependencyProperty.Register("SelectionType", typeof(BrowserSelectionType), typeof(RemoteFileBrowser), new PropertyMetadata(BrowserSelectionType.Files));

		public string RootName {
			get { return (string)GetValue(RootNameProperty); }
			set { SetValue(RootNameProperty, value); }
		}

		public string SelectedPath { get; set; }

		public BrowserSelectionType SelectionType {
			get { return (BrowserSelectionType)GetValue(SelectionTypeProperty); }
			set { SetValue(SelectionTypeProperty, value); }
		}

		/// <summary>
		/// Write-only; it renames the root node and mirrors the text into RootName, and does
		/// nothing while RootItem is null.
		/// </summary>
		public string ServerName {
			set {
				if (RootItem != null) {
					RootItem.Name = value;
					RootName = value;
				}
			}
		}

		internal bool IsSelectionValid {
			get { return (bool)GetValue(IsSelectionValidProperty); }
			set { SetValue(IsSelectionValidProperty, value); }
		}

		internal RemoteItem RootItem {
			get { return (RemoteItem)GetValue(RootItemProperty); }
			set { SetValue(RootItemProperty, value); }
		}

		internal string SelectedItemName {
			get { return (string)GetValue(SelectedItemNameProperty); }
			set { SetValue(SelectedItemNameProperty, value); }
		}

		/// <summary>
		/// Starts the change coroutine without waiting; the coroutine's first step switches to the
		/// dispatcher.
		/// </summary>
		private static void OnPropertyCurrentFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (d is RemoteFileBrowser fileBrowser)
				fileBrowser.OnCurrentFolderChanged().CreateContinuation();
		}

		private void OnBreadcrumbsSelectionChanged(object sender, RoutedEventArgs e) {
			if (CurrentFolder != null)
				CurrentFolder.IsExpanded2 = true;
		}

		/// <summary>
		/// Builds the candidate path from SelectionType and closes the dialog only if the server
		/// confirms it exists. For example, folder "D:\Logs" with name "app.txt" in Files mode
		/// checks FileExists("D:\Logs\app.txt"). When the check fails, nothing happens and the
		/// dialog stays open.
		/// </summary>
		private void OnButtonSelectClick(object sender, RoutedEventArgs e) {
			bool folderExists = false;
			string folder = null;
			if (SelectionType == BrowserSelectionType.Folders) {
				folder = CurrentFolder.FullName;
				folderExists = m_server.DirectoryExists(folder);
			}

			if (SelectionType == BrowserSelectionType.Files) {
				folder = Path.Combine(CurrentFolder.FullName, SelectedItemName);
				folderExists = m_server.FileExists(folder);
			}

			if (folderExists) {
				SelectedPath = folder;
				DialogResult = true;
			}
		}

		/// <summary>
		/// AddedItems is empty when the selection is cleared, so no reload happens. Other folders
		/// pick up the filter when they become current.
		/// </summary>
		private void OnFileTypeSelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (e.AddedItems.Count == 0)
				return;

			if (CurrentFolder != null) {
				CurrentFolder.FileType = (string)m_cbxFileTypeFilter.SelectedValue;
				CurrentFolder.Reload().CreateContinuation();
			}
		}

		/// <summary>
		/// A single click only updates the name box and the Select button state; it never
		/// navigates.
		/// </summary>
		private void OnListboxClick(object sender, MouseButtonEventArgs e) {
			RemoteItem item = lstbox.SelectedItem as RemoteItem;
			SelectItem(item);
		}

		/// <summary>
		/// A double click on a folder opens it. A double click on a file selects it and then goes
		/// through the same confirmation as the Select button, with null event args.
		/// </summary>
		private void OnListBoxDoubleClick(object sender, MouseButtonEventArgs e) {
			object item = lstbox.SelectedItem;
			if (item is RemoteFolder folder) {
				CurrentFolder = folder;
				return;
			}

			if (item is RemoteItem remoteItem) {
				SelectItem(remoteItem);
				OnButtonSelectClick(sender, null);
			}
		}

		/// <summary>
		/// New folder is disabled while no folder is current or while the current folder has root
		/// children.
		/// </summary>
		private void OnNewFolderCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = CurrentFolder != null && !CurrentFolder.HasRootChilds;
		}

		/// <summary>
		/// Asks for a name and creates that folder on the server under the current folder. It then
		/// adds a local node instead of reloading, and makes that node current. An existing name
		/// shows a message and stops. Any exception, from Path.Combine or from the server, shows
		/// the invalid-path message.
		/// </summary>
		private void OnNewFolderExecuted(object sender, ExecutedRoutedEventArgs e) {
			using (AskValueDlg dlg = new AskValueDlg()) {
				dlg.Initialize(ConnectionHandler);
				dlg.Title = TLanguage.GetString(6701);
				dlg.Owner = this;
				bool? res = dlg.ShowDialog();
				if (res == true) {
					try {
						string path = Path.Combine(CurrentFolder.FullName, dlg.Value);
						if (m_server != null) {
							if (m_server.DirectoryExists(path)) {
								// Directory already exists.
								DisplayFolderAlreadyExistsMessage();
								return;
							}
							m_server.CreateDirectory(path);
							RemoteFolder newFolder = new RemoteFolder(CurrentFolder, m_server, true) { Name = dlg.Value, FullName = path };
							CurrentFolder.Children.Add(newFolder);
							CurrentFolder = newFolder;
						}
					}
					catch (Exception) {
						DisplayInvalidPathMessage();
					}
				}
			}
		}

		/// <summary>
		/// Always enabled, so Enter in the name box always reaches OnOpenExecuted.
		/// </summary>
		private void OnOpenCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}

		/// <summary>
		/// The parameter is the name box's text. It is tested as given, not combined with the
		/// current folder, so only a full path to an existing file closes the dialog. Any other
		/// text is handed to NavigateToPath after PathHelper.GetPath.
		/// </summary>
		private void OnOpenExecuted(object sender, ExecutedRoutedEventArgs e) {
			string name = e.Parameter == null ? string.Empty : e.Parameter.ToString();
			if (m_server.FileExists(name)) {
				SelectedPath = name;
				DialogResult = true;
			}
			else {
				NavigateToPath(PathHelper.GetPath(name));
			}
		}

		/// <summary>
		/// Refresh is also blocked while the current folder is still loading, which avoids
		/// overlapping reloads.
		/// </summary>
		private void OnRefreshCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = CurrentFolder != null && !CurrentFolder.IsLoading && !CurrentFolder.HasRootChilds;
		}

		private void OnRefreshExecuted(object sender, ExecutedRoutedEventArgs e) {
			CurrentFolder.Reload().CreateContinuation();
		}

		/// <summary>
		/// Tree nodes with a null FullName are deselected instead of becoming current. The typed
		/// name is cleared either way, so a stale file name can't be confirmed in a new folder.
		/// </summary>
		private void OnSelectedFolderChange(object sender, RoutedPropertyChangedEventArgs<object> e) {
			RemoteFolder item = m_treeview.SelectedItem as RemoteFolder;
			if (item != null) {
				if (item.FullName != null)
					CurrentFolder = item;
				else
					item.IsSelected = false;
				SelectedItemName = string.Empty;
			}
		}

		/// <summary>
		/// Chooses the filter whose Filter value matches; the combo box's SelectionChanged then
		/// reloads the current folder.
		/// </summary>
		public void SelectFileType(string value) {
			m_cbxFileTypeFilter.SelectedValue = value;
		}

		/// <summary>
		/// Walks the path segments down from rootItem, matching child names without regard to case.
		/// A segment with no match is skipped, and the search for the next segment stays at the
		/// same parent. The list can therefore be shorter than the path.
		/// </summary>
		protected static List<object> GetCurrentFolderPath(string path, RemoteItem rootItem) {
			List<object> children = new List<object>();
			List<string> splittedPath = PathHelper.GetPathAsList(path);

			RemoteItem nextParent = rootItem;
			foreach (string name in splittedPath) {
				foreach (RemoteFolder item in nextParent.Children) {
					if (string.Equals(item.Name, name, StringComparison.InvariantCultureIgnoreCase)) {
						children.Add(item);
						nextParent = item;
						break;
					}
				}
			}

			return children;
		}

		/// <summary>
		/// Searches only generated containers, recursing through each child container. With
		/// expandparent, each ancestor is expanded on the way back from a successful match.
		/// </summary>
		protected static TreeViewItem GetTreeViewItem(ItemsControl parent, object child, bool expandparent) {
			if (parent == null || child == null)
				return null;

			TreeViewItem treeItem = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
			if (treeItem != null)
				return treeItem;

			// This doesn't occur a lot, but if, for example, you scroll a lot and then click
			// exit, you're likely for the treeviewitem to have been virtualized  (i.e. the
			// treeviewitem has been reused for another item and doesn't exist any longer), this
			// will make sure that we can find  the appropriate  treeviewitem. Note that in that
			// case, The ItemConatinerGenerator will return null above.

			if (parent.Items.Count > 0) {
				foreach (object item in parent.Items) {
					ItemsControl itemContainer = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
					TreeViewItem parentContainer = GetTreeViewItem(itemContainer, child, expandparent);
					if (parentContainer != null) {
						// expand  the container  no matter what - it's not the one we want, but it
						// could be a parent of one we do want!
						TreeViewItem treeNode = itemContainer as TreeViewItem;
						if (treeNode != null && expandparent) {
							treeNode.IsExpanded = true;
						}
						return parentContainer;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Follows Parent links up to RootItem and inserts each folder at the front, so the list
		/// runs root-first. For C under B under A, the result is [A, B, C]. The walk also stops at
		/// a parent that is not a RemoteFolder.
		/// </summary>
		protected List<object> GetCurrentFolderPath() {
			List<object> children = new List<object>();

			RemoteFolder folder = CurrentFolder;
			while (folder != null && !ReferenceEquals(folder, RootItem)) {
				children.Insert(0, folder);
				folder = folder.Parent as RemoteFolder;
			}

			return children;
		}

		/// <summary>
		/// Rebuilds the breadcrumb from the current folder's ancestor chain.
		/// </summary>
		protected void SyncBreadcrumbs() {
			List<object> source = GetCurrentFolderPath();
			m_breadcrumb.GoToRange(source);
		}

		private void DisplayInvalidPathMessage() {
			EmoMessageBox.Show(TLanguage.GetString(6643), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
		}

		private void DisplayFolderAlreadyExistsMessage() {
			EmoMessageBox.Show(TLanguage.GetString(10804), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
		}

		/// <summary>
		/// Expands one level per call: it takes the first path entry, expands its container, and
		/// calls UpdateLayout so the next level's containers exist. It then removes that entry and
		/// recurses. For path [A, B, C] with target C, it expands A, then B, and returns C's
		/// container. If a container isn't generated yet, it returns the deepest parent reached.
		/// The list passed in is changed.
		/// </summary>
		private IEnumerator<IContinuation> ExpandTreeViewItems(ItemsControl parent, List<object> selectedPathDirectories, RemoteFolder child, bool expandparent) {
			object parentChild = selectedPathDirectories[0];

			// will allow us to cancel.
			yield return Dispatcher.Switch();

			// This will return null if the treeview item isn't visible yet, you can force the
			// treeview  container  to be generated with TreeView.UpdateLayout().
			TreeViewItem treeItem = parent.ItemContainerGenerator.ContainerFromItem(parentChild) as TreeViewItem;
			if (treeItem != null && child != parentChild) {
				yield return Dispatcher.Switch();
				treeItem.IsExpanded = true;
				m_treeview.UpdateLayout();

				selectedPathDirectories.Remove(parentChild);
				CallFlowContinuation c = ExpandTreeViewItems(treeItem, selectedPathDirectories, child, expandparent).CreateContinuation();
				yield return c;

				c.EndContinuation();
				yield return new CallFlowReturn(c.Result);
				yield break;
			}

			if (child == parentChild) {
				yield return new CallFlowReturn(treeItem);
				yield break;
			}

			yield return new CallFlowReturn(parent);
		}

		/// <summary>
		/// Server calls run on a thread-pool thread so the window isn't blocked; any tree or
		/// navigation work is posted back through the dispatcher.
		/// </summary>
		private void LoadRoot(string startingFolder) {
			WaitCallback callback = (a) => {
				try {
					bool isStartingFolderValid;

					// Force loading of the root chain
					if (!string.IsNullOrEmpty(m_rootPath) && m_server.DirectoryExists(m_rootPath)) {
						List<string> items = PathHelper.GetPathAsList(m_rootPath);

						this.Dispatcher.BeginInvoke(new Action(() => {
							RootItem.LoadRoot(items);

						}));
					}

					// start with the starting folder and go up until one exist or we hit the root.
					do {
						isStartingFolderValid = m_server.DirectoryExists(startingFolder);
						if (isStartingFolderValid == false) {
							try {
								startingFolder = Path.GetDirectoryName(startingFolder);
							}
							catch (Exception) {
								startingFolder = string.Empty;
							}
						}
					} while (isStartingFolderValid == false && startingFolder != m_rootPath && string.IsNullOrEmpty(startingFolder) == false);

					// Navigate to path
					Action navigate = () => {
						// A folder that exists is opened. A non-empty path that was never
						// confirmed shows the invalid-path message and then the root. An empty
						// path shows the root without a message.
						if (!string.IsNullOrEmpty(startingFolder)) {
							// We found an existing folder
							if (isStartingFolderValid) {
								NavigateToPath(startingFolder);
							}
							else // Display root
							{
								DisplayInvalidPathMessage();
								RootItem.LoadChildren().CreateContinuation();
							}
						}
						else {
							RootItem.LoadChildren().CreateContinuation();
						}
					};

					this.Dispatcher.BeginInvoke(navigate);
				}
				catch {
					this.Dispatcher.BeginInvoke(new Action(() => {
						DisplayInvalidPathMessage();
						RootItem.LoadChildren().CreateContinuation();
					}));
				}
			};

			ThreadPool.QueueUserWorkItem(callback);
		}

		private bool IsWithinRoot(string path) {
			if (string.IsNullOrEmpty(m_rootPath))
				return true;
			string root = m_rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				return false;
			return path.Length == root.Length || path[root.Length] == Path.DirectorySeparatorChar || path[root.Length] == Path.AltDirectorySeparatorChar;
		}

		/// <summary>
		/// An empty path clears the current folder. A path that is missing on the server, or that
		/// lies outside the root path, shows a message and changes nothing.
		/// </summary>
		private void NavigateToPath(string path) {
			if (string.IsNullOrEmpty(path)) {
				if (CurrentFolder != null)
					CurrentFolder.IsExpanded = false;
				CurrentFolder = null;
				return;
			}

			// Ensure the path is valid.
			if (!m_server.DirectoryExists(path) || IsWithinRoot(path) == false) {
				DisplayInvalidPathMessage();
				return;
			}

			// we need to expand the heirarchy to the folder.
			List<string> pathAsList = PathHelper.GetPathAsList(path);

			// Hands the segment list to the root item to load each level; the tree expansion comes
			// later, when CurrentFolder changes.
			RootItem.LoadChildrens(pathAsList).CreateContinuation();
		}

		/// <summary>
		/// Turns the target's full path into node objects under firstParentChildItem, then runs the
		/// list-based expansion and passes its result on.
		/// </summary>
		private IEnumerator<IContinuation> ExpandTreeViewItems(ItemsControl parent, RemoteItem firstParentChildItem, RemoteFolder child,
			bool expandparent) {
			if (parent == null || child == null || firstParentChildItem == null)
				yield return new CallFlowReturn();

			if (child != null && child.FullName != null) {
				List<object> path = GetCurrentFolderPath(child.FullName, firstParentChildItem);

				CallFlowContinuation c = ExpandTreeViewItems(parent, path, child, expandparent).CreateContinuation();
				yield return c;
				c.EndContinuation();

				yield return new CallFlowReturn(c.Result);
			}

			yield return new CallFlowReturn();
		}

		/// <summary>
		/// The filter is set before LoadChildren so the children load already filtered. The
		/// breadcrumb syncs while loading runs, and tree expansion waits until loading ends so the
		/// child nodes exist. The container that results is scrolled into view.
		/// </summary>
		private IEnumerator<IContinuation> OnCurrentFolderChanged() {
			yield return Dispatcher.Switch();

			SelectItem(CurrentFolder);

			if (CurrentFolder != null) {
				CurrentFolder.FileType = (string)m_cbxFileTypeFilter.SelectedValue;
				CurrentFolder.IsSelected = true;
				CallFlowContinuation c = CurrentFolder.LoadChildren().CreateContinuation();

				SyncBreadcrumbs();
				yield return c;
			}
			else {
				yield break;
			}

			yield return Dispatcher.Switch();

			Callflow.BeginExecute(ExpandTreeViewItems(m_treeview, RootItem, CurrentFolder, expandparent: true), result => {
				TreeViewItem item = result.EndExecute() as TreeViewItem;
				item?.BringIntoView();
			});
		}

		/// <summary>
		/// An item counts only when its kind matches SelectionType and it is not the root. Validity
		/// is taken from whether the current folder exists on the server, not the item itself. The
		/// Select button checks the full path again before closing.
		/// </summary>
		private void SelectItem(RemoteItem item) {
			if (item != null && !item.IsRoot) {
				if ((item is RemoteFile && SelectionType == BrowserSelectionType.Files) ||
					(item is RemoteFolder && SelectionType == BrowserSelectionType.Folders)) {
					// The current folder is selected. We may have seen this item already (Doing an enter on the folder).
					// If its not root, we can assume its been seen.
					SelectedItemName = item.Name;
					string file = CurrentFolder.FullName;
					IsSelectionValid = m_server.DirectoryExists(file);
					return;
				}
			}

			// A null item, the root or a kind mismatch clears the name and disables Select.
			SelectedItemName = string.Empty;
			IsSelectionValid = false;
		}

		private void Treeview_OnKeyDown(object sender, KeyEventArgs e) {
		}

		public enum BrowserSelectionType {
			Files,
			Folders
		}
	}

	/// <summary>
	/// Sizes the tree column. In Folders mode, value equals the parameter, so it returns "*" and
	/// the tree shares the width equally with the star-sized list. Otherwise it returns
	/// DefaultWidth, which is 250 in the XAML.
	/// </summary>
	internal sealed class BrowserSelectionTypeToColumnSizeConverter : IValueConverter {
		public object DefaultWidth { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value != null && parameter != null && value.Equals(parameter) ? "*" : DefaultWidth;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Hides the filter combo box when the count is 0. With only the all-files entry from the
	/// constructor, the count is 1 and the box shows. The value must be an int.
	/// </summary>
	internal sealed class GreaterThanZeroToVisibilityConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			int count = (int)value;
			if (count > 0)
				return Visibility.Visible;
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
