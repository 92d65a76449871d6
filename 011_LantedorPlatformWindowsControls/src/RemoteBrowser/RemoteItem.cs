/*
 * Base for every node in the remote browser tree, holding the parent link, the server service, two
 * collections and the bindable expand and select flags. Children lists only folders and feeds the
 * tree, while Content lists whatever is shown as this item's contents. Lazy loading rests on one
 * shared RemoteDummy: the constructor can add it as the sole child, HasDummyChild detects it by
 * reference, and setting IsExpanded or IsExpanded2 starts LoadChildren for as long as it stays
 * there. Subclasses override LoadChildren, LoadChildrens and LoadRoot to fetch real content from
 * the server.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Lantedor.Concurrency;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
	/// <summary>
	/// Class describing the base class for server side visible entities.
	/// </summary>
	public class RemoteItem : DependencyObject, INotifyPropertyChanged
	{
		/// <summary>
		/// <see cref="ItemType"/> property definition.
		/// </summary>
		public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register("ItemType",
			typeof(string),
			typeof(RemoteItem),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// A dummy child.
		/// </summary>
		protected static readonly RemoteDummy DummyChild = new RemoteDummy();

		private readonly ObservableCollection<RemoteFolder> _children;
		private readonly RemoteItem _parent;

		private ObservableCollection<RemoteItem> _content;

		private bool _isExpanded;
		/// <summary>
		/// Second expand flag, set in code while walking down a preselected path; setting it to
		/// true also pushes it up to every ancestor.
		/// </summary>
		private bool _isExpanded2;
		private bool _isSelected;
		private string m_name;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is root.
		/// </summary>
		public virtual bool IsRoot
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Has it root childs.
		/// </summary>
		public virtual bool HasRootChilds
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value>The children.</value>
		public ObservableCollection<RemoteFolder> Children
		{
			get { return _children; }
		}

		/// <summary>
		/// Gets the content.
		/// </summary>
		/// <value>The content.</value>
		public ObservableCollection<RemoteItem> Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Gets or sets the full name.
		/// </summary>
		/// <value>The full name.</value>
		public string FullName { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance has dummy child.
		/// </summary>
		/// <value><c>true</c> if this instance has a dummy child; otherwise, <c>false</c>.</value>
		public bool HasDummyChild
		{
			get
			{
				// Tests by reference against the shared DummyChild; it is false when Children is
				// null, which is the case after the parameterless constructor.
				return Children != null && Children.Count == 1 && ReferenceEquals(Children[0], DummyChild);
			}
		}

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		/// <value>The image.</value>
		public ImageSource Image { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is expanded.
		/// </summary>
		/// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (value != _isExpanded)
				{
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}

				// Runs even when the value is unchanged or false, so any set on an item that still
				// holds the dummy starts a load.
				if (HasDummyChild)
					Callflow.CreateContinuation(LoadChildren());
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is expanded2.
		/// </summary>
		/// <value><c>true</c> if this instance is expanded2; otherwise, <c>false</c>.</value>
		public bool IsExpanded2
		{
			get { return _isExpanded2; }
			set
			{
				if (value != _isExpanded2)
				{
					_isExpanded2 = value;
					OnPropertyChanged("IsExpanded2");
				}

				// Only true travels upward. For example, setting it on a folder two levels below a
				// drive also sets it on the parent folder, the drive and the server, so the whole
				// path opens.
				if (_isExpanded2 && _parent != null)
					_parent.IsExpanded2 = true;

				if (HasDummyChild)
					Callflow.CreateContinuation(LoadChildren());
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (value != _isSelected)
				{
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of this item.
		/// </summary>
		/// <value>The type of this item.</value>
		public string ItemType
		{
			get
			{
				return (string)GetValue(ItemTypeProperty);
			}
			set
			{
				SetValue(ItemTypeProperty, value);
			}
		}

		/// <summary>
		/// Gets the name of this element.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				// Every rename refreshes SortingName through the virtual hook, which RemoteFolder
				// overrides.
				m_name = value;
				SetSortingName();
			}
		}

		/// <summary>
		/// Sets the name you wish to use as comparer (via IComparer)
		/// </summary>
		protected virtual void SetSortingName()
		{
			SortingName = Name;
		}

		/// <summary>
		/// The sorting name of this element.
		/// </summary>
		/// <value>The sorting name.</value>
		public string SortingName { get; internal set; }

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>The parent.</value>
		public RemoteItem Parent
		{
			get { return _parent; }
		}

		/// <summary>
		/// Gets or sets the server.
		/// </summary>
		/// <value>The server to interogate for the list of remote files or folders.</value>
		protected IServerInformationService Server
		{
			get;
			private set;
		}

		/// <summary>
		/// Event handler when a property changes in this remote element.
		/// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteItem"/> class.
		/// </summary>
		/// <param name="parent">RemoteItem</param>
		/// <param name="server">RemoteServer</param>
		/// <param name="addDummyItem">Whether to add a dummy item or not.</param>
		protected RemoteItem(RemoteItem parent, IServerInformationService server, bool addDummyItem)
		{
			_parent = parent;
			_children = new ObservableCollection<RemoteFolder>();
			_content = new ObservableCollection<RemoteItem>();

			// The dummy's own constructor passes false, so building the static DummyChild never
			// reads the field while it is still being initialized.
			if (addDummyItem)
				_children.Add(DummyChild);

			Server = server;
		}

		/// <summary>
		/// Load the children of this element.
		/// </summary>
		/// <param name="path">The path where to load the children.</param>
		/// <returns>a list of items found under the path</returns>
		public virtual IEnumerator<IContinuation> LoadChildrens(List<string> path)
		{
			// Only subclasses that override this can load anything; the base always throws.
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Loads the root element in this instance from the references.
		/// </summary>
		/// <param name="items">RemoteServer list.</param>
        public virtual void LoadRoot(List<string> items)
        {
            // Same as LoadChildrens: a subclass must override this, or the call throws.
            throw new System.NotImplementedException();
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteItem"/> class.
		/// </summary>
		protected RemoteItem()
		{
		}

		/// <summary>
		/// Invokes any event attached to <see cref="PropertyChanged"/> if any.
		/// </summary>
		/// <param name="propertyName">The propertyName which was changed.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Load the children.
		/// </summary>
		/// <returns>an enumerator</returns>
		public virtual IEnumerator<IContinuation> LoadChildren()
		{
			// The default load only drops the placeholder; RemoteFolder and RemoteServer replace
			// it with a server request.
			Children.Remove(DummyChild);
			yield return new CallFlowReturn();
		}
	}
}
