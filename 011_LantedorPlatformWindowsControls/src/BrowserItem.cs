/*
 * Shows one entity as a node in a lazily loaded, filterable tree and keeps the node's check,
 * partial-check, expansion and icon state in step with the entity and with its neighbours.
 * Expansion runs as a continuation flow. It switches to the shared ExpandThread to read the
 * entity's hierarchical children, prefetches their properties in bulk queries, then returns to the
 * dispatcher to add, remove and update child items. Every change to Children goes through one
 * collection handler, which sets parent links, de-duplicates by Guid, copies the parent's check
 * state down, registers the child with the presenter and refreshes the filtered VisibleChildren
 * view. Check changes go down to children and back up to ancestors as partial-check states.
 * m_isInternalCheck marks changes made by this propagation so they do not start it again.
 */
using Lantedor.Concurrency;
using Lantedor.Directory.Proxy;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Net;
using Lantedor.Platform.Common;
using Lantedor.Platform.Security;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Threading;
using Lantedor.Utils;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls
{
	/// <summary>
	/// A tree node bound to one IBOEntity and one EntityBrowserPresenter; the presenter supplies
	/// filtering, membership tracking, item creation and check bookkeeping.
	/// </summary>
	public class BrowserItem : EntityItem, IEntityBrowserItem, IComparable, IEqualityComparer<BrowserItem>, ISupportInitialize, ITreeNode<BrowserItem>
	{
		/// <summary>
		/// Set once by the static constructor; when false, RefreshHasChildren skips the
		/// child-presence query and only refreshes the visible view.
		/// </summary>
		private static bool AutoExpandEmptyItems { get; set; }

		/// <summary>
		/// Checked by Collapse and HandleDoubleClick; when false the item stays expanded.
		/// </summary>
		public virtual bool CanCollapse
		{
			get
			{
				return (bool)GetValue(CanCollapseProperty);
			}
			set
			{
				SetValue(CanCollapseProperty, value);
			}
		}
		/// <summary>
		/// Setting this to false removes the Empty placeholder through OnCanExpandChanged, so no
		/// expander is offered for the item.
		/// </summary>
		public virtual bool CanExpand
		{
			get
			{
				return (bool) GetValue(CanExpandProperty);
			}
			set
			{
				SetValue(CanExpandProperty, value);
			}
		}

		/// <summary>
		/// All adds and removes go through OnCollectionChildren_CollectionChanged, which keeps
		/// parent links, m_setChildren and presenter membership in step with this collection.
		/// </summary>
		public ObservableCollection<BrowserItem> Children
		{
			get
			{
				return this.m_children;
			}
		}

		public string DebugInfo
		{
			get
			{
				return (string)GetValue(DebugInfoProperty);
			}
			set
			{
				SetValue(DebugInfoProperty, value);
			}
		}

		/// <summary>
		/// Created on first use by the expanding timer, and only when animations are enabled; it is
		/// kept for later expansions.
		/// </summary>
		public UIElement ExpandingProgressCtl { get; private set; }

		/// <summary>
		/// Defaults to true and is recomputed from the filtered view whenever children change or
		/// RefreshHasChildren runs.
		/// </summary>
		public bool HasVisibleChildren
		{
			get
			{
				return (bool) GetValue(HasVisibleChildrenProperty);
			}
			private set
			{
				SetValue(HasVisibleChildrenProperty, value);
			}
		}

		public Size IconSize
		{
			get
			{
				return (Size) GetValue(IconSizeProperty);
			}
			set
			{
				SetValue(IconSizeProperty, value);
			}
		}

		public bool IsActive
		{
			get
			{
				return (bool) GetValue(IsActiveProperty);
			}
			protected set
			{
				SetValue(IsActiveProperty, value);
			}
		}

		public bool IsBold
		{
			get
			{
				return (bool) GetValue(IsBoldProperty);
			}
			set
			{
				SetValue(IsBoldProperty, value);
			}
		}

		public bool IsCheckable
		{
			get
			{
				return (bool) GetValue(IsCheckableProperty);
			}
			set
			{
				SetValue(IsCheckableProperty, value);
			}
		}

		public bool IsChecked
		{
			get
			{
				return (bool) GetValue(IsCheckedProperty);
			}
			set
			{
				SetValue(IsCheckedProperty, value);
			}
		}

		/// <summary>
		/// The public constructor rejects a null entity, so this is the test used to recognise the
		/// Empty placeholder.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return m_boEntity == null;
			}
		}

		/// <summary>
		/// Private setter: only ExpandAsync, CompleteExpandAsync and Collapse change it.
		/// </summary>
		public bool IsExpanded
		{
			get
			{
				return (bool) GetValue(IsExpandedProperty);
			}
			private set
			{
				SetValue(IsExpandedProperty, value);
			}
		}

		/// <summary>
		/// Becomes true only when the expanding timer fires, that is, when an expansion outlasts
		/// the browser delay; ExpandAsync refuses to start while it is true.
		/// </summary>
		public bool IsExpanding
		{
			get
			{
				return (bool) GetValue(IsExpandingProperty);
			}
			set
			{
				SetValue(IsExpandingProperty, value);
			}
		}

		public virtual bool IsHiddenFromUI
		{
			get
			{
				if (m_boEntity != null)
				{
					return m_boEntity.HiddenFromUI;
				}
				return false;
			}
		}

		public bool IsHighlighted
		{
			get
			{
				return (bool) GetValue(IsHighlightedProperty);
			}
			set
			{
				SetValue(IsHighlightedProperty, value);
			}
		}

		public bool IsInEditMode
		{
			get
			{
				return (bool)GetValue(IsInEditModeProperty);
			}
			set
			{
				SetValue(IsInEditModeProperty, value);
			}
		}

		public bool IsInMaintenance
		{
			get
			{
				return (bool) GetValue(IsInMaintenanceProperty);
			}
			set
			{
				SetValue(IsInMaintenanceProperty, value);
			}
		}

		public bool IsPartialChecked
		{
			get
			{
				return (bool) GetValue(IsPartialCheckedProperty);
			}
			set
			{
				SetValue(IsPartialCheckedProperty, value);
			}
		}

		public virtual bool IsPartition
		{
			get
			{
				return false;
			}
		}

		public bool IsRoot
		{
			get
			{
				return Parent == null;
			}
		}

		public bool IsSearchResult
		{
			get
			{
				return (bool) GetValue(IsSearchResultProperty);
			}
			internal set
			{
				SetValue(IsSearchResultProperty, value);
			}
		}

		public bool IsSelectable
		{
			get
			{
				return (bool) GetValue(IsSelectableProperty);
			}
			internal set
			{
				SetValue(IsSelectableProperty, value);
			}
		}

		public virtual bool IsShowMore
		{
			get
			{
				return false;
			}
		}

		public bool IsUpdating { get; set; }

		/// <summary>
		/// Reads as true until assigned. When true, ExpandAsync fetches the children before showing
		/// them; when false it only publishes the items already in Children.
		/// </summary>
		public bool IsVirtual
		{
			get
			{
				return this.m_isVirtual.GetValueOrDefault(true);
			}
			set
			{
				this.m_isVirtual = value;
			}
		}

		public int Level
		{
			get
			{
				return (int) GetValue(LevelProperty);
			}
			private set
			{
				SetValue(LevelProperty, value);
			}
		}

		public virtual ValidFlags MonitoredValidFlags
		{
			get
			{
				return (ValidFlags)1703975;
			}
		}

		/// <summary>
		/// Assigned by the children collection handler; each change recomputes Level through
		/// OnParentChanged.
		/// </summary>
		public BrowserItem Parent
		{
			get
			{
				return (BrowserItem) GetValue(ParentProperty);
			}
			internal set
			{
				SetValue(ParentProperty, value);
			}
		}

		/// <summary>
		/// Gets a reference to an empty item that is shared amongst all BrowserItems of the current thread.
		/// </summary>
		public static BrowserItem Empty
		{
			get
			{
				// s_emptyItem is thread-static, so each thread lazily builds its own placeholder,
				// added under collapsed items so they show an expander.
				if (BrowserItem.s_emptyItem == null)
				{
					BrowserItem.s_emptyItem = new BrowserItem();
				}
				return BrowserItem.s_emptyItem;
			}
		}

		public Guid SpecificPartition { get; set; }

		/// <summary>
		/// Cached concatenation of the ancestors' names with no separator; the cache is cleared
		/// only by ResetState, so a rename or a reparent keeps the old value until then.
		/// </summary>
		public string Path
		{
			get
			{
				if (this.m_path == null)
				{
					if (this.Parent != null)
					{
						this.m_path = this.Parent.Path + base.Name;
					}
					else
					{
						this.m_path = base.Name;
					}
				}
				return this.m_path;
			}
		}

		/// <summary>
		/// Concatenates the UniqueIdentifier of each ancestor, each segment ending in a backslash.
		/// For example, a root "Site" with child "Lobby" under name sorting gives "Site &lt;base64
		/// guid&gt;\Lobby &lt;base64 guid&gt;\".
		/// </summary>
		public string PathHierarchy
		{
			get
			{
				if (this.m_pathHierarchy == null)
				{
					if (this.Parent != null)
					{
						this.m_pathHierarchy = this.Parent.PathHierarchy + this.UniqueIdentifier;
					}
					else
					{
						this.m_pathHierarchy = this.UniqueIdentifier;
					}
				}
				return this.m_pathHierarchy;
			}
		}

		/// <summary>
		/// Written by Collapse to remember whether this child was expanded; ExpandAsync re-expands
		/// the child when it is added back to the presenter.
		/// </summary>
		private bool ShouldExpandWithParent { get; set; }

		public object Sync
		{
			get
			{
				return this.m_sync;
			}
		}

		/// <summary>
		/// Gets the collection of direct visible children, i.e. children matching Presenter.FilterEntity
		/// </summary>
		public ICollectionView VisibleChildren
		{
			get
			{
				return this.m_visibleChildren;
			}
		}

		/// <summary>
		/// True when the entity supports membership; RefreshHasChildren asks the server about child
		/// presence only for such items.
		/// </summary>
		protected virtual bool PreQueryChildren
		{
			get
			{
				return m_boEntity != null && m_boEntity.SupportsMembership;
			}
		}

		protected EntityBrowserPresenter Presenter
		{
			get
			{
				return this.m_presenter;
			}
		}

		public string ToolTipText
		{
			get
			{
				return (string)base.GetValue(BrowserItem.ToolTipTextProperty);
			}
			protected set
			{
				base.SetValue(BrowserItem.ToolTipTextProperty, value);
			}
		}

		/// <summary>
		/// Empty items have no identifier. The base64 guid keeps identifiers unique when names
		/// repeat, and removing diacritics makes accented names sort by their base letters. Under
		/// type sorting the type's integer value is padded to two digits, so a type with value 5
		/// named "Door" gives "05Door &lt;base64 guid&gt;\".
		/// </summary>
		protected virtual string UniqueIdentifier
		{
			get
			{
				if (IsEmpty)
				{
					return null;
				}
				string identifier;
				string encodedIdentifier = Convert.ToBase64String(this.m_entityIdentifier.ToByteArray());
				string plainName = Lantedor.Utils.Utilities.RemoveDiacritics(Name);
				if (Presenter.Sorting == EntityBrowserSorting.Type)
				{
					identifier = $"{(int)this.Type:00}{plainName} {encodedIdentifier}\\";
				}
				else
				{
					identifier = $"{plainName} {encodedIdentifier}\\";
				}
				return identifier;
			}
		}

		public bool IsLackingPrivilegeToDrop
		{
			get
			{
				return (bool)GetValue(IsLackingPrivilegeToDropProperty);
			}
			set
			{
				SetValue(IsLackingPrivilegeToDropProperty, value);
			}
		}

		public static readonly DependencyProperty CanCollapseProperty = DependencyProperty.Register("CanCollapse", typeof(bool), typeof(BrowserItem), new PropertyMetadata(true));

		public static readonly DependencyProperty CanExpandProperty = DependencyProperty.Register("CanExpand", typeof(bool), typeof(BrowserItem), new PropertyMetadata(true, new PropertyChangedCallback(BrowserItem.OnPropertyCanExpandChanged)));

		public static readonly DependencyProperty DebugInfoProperty = DependencyProperty.Register("DebugInfo", typeof(string), typeof(BrowserItem));

		public static readonly DependencyProperty HasVisibleChildrenProperty = DependencyProperty.Register("HasVisibleChildren", typeof(bool), typeof(BrowserItem), new PropertyMetadata(true));

		public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register("IconSize", typeof(Size), typeof(BrowserItem), new PropertyMetadata(new Size(16.0, 16.0)));

		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(BrowserItem), new PropertyMetadata(true, new PropertyChangedCallback(BrowserItem.OnPropertyIsActiveChanged)));

		public static readonly DependencyProperty IsBoldProperty = DependencyProperty.Register("IsBold", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(BrowserItem), new PropertyMetadata(true));

		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false, new PropertyChangedCallback(BrowserItem.OnPropertyIsCheckedChanged), new CoerceValueCallback(BrowserItem.OnPropertyIsCheckedCoerceValue)));

		public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false, new PropertyChangedCallback(BrowserItem.OnPropertyIsExpandedChanged)));

		public static readonly DependencyProperty IsExpandingProperty = DependencyProperty.Register("IsExpanding", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(BrowserItem), new UIPropertyMetadata(false));

		public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		public static readonly DependencyProperty IsInMaintenanceProperty = DependencyProperty.Register("IsInMaintenance", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		public static readonly DependencyProperty IsPartialCheckedProperty = DependencyProperty.Register("IsPartialChecked", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false, new PropertyChangedCallback(BrowserItem.OnPropertyIsPartialCheckedChanged), new CoerceValueCallback(BrowserItem.OnPropertyIsPartialCheckedCoerceValue)));

		public static readonly DependencyProperty IsSearchResultProperty = DependencyProperty.Register("IsSearchResult", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(int), typeof(BrowserItem));

		public static readonly DependencyProperty ParentProperty = DependencyProperty.Register("Parent", typeof(BrowserItem), typeof(BrowserItem), new PropertyMetadata(null, new PropertyChangedCallback(BrowserItem.OnPropertyParentChanged)));

		/// <summary>
		/// Guid mirror of Children. It gives constant-time Contains and lets the collection handler
		/// skip a second item with the same Guid.
		/// </summary>
		private readonly HashSet<Guid> m_setChildren = new HashSet<Guid>();

		public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(BrowserItem), new PropertyMetadata(string.Empty));

		/// <summary>
		/// One static worker shared by all items, so fetching and prefetching for every item in the
		/// process runs one job at a time on it.
		/// </summary>
		public static WorkerThread ExpandThread = new WorkerThread("Browser item expand thread");

		private readonly object m_sync = new object();

		protected ObservableCollection<BrowserItem> m_children = new ObservableCollection<BrowserItem>();

		/// <summary>
		/// Cleared while InsertChildrenAsync adds many children, so the filtered view is not
		/// refreshed after every add; RefreshHasChildren refreshes it once afterwards.
		/// </summary>
		private bool m_allowRefresh = true;

		public static readonly DependencyProperty IsLackingPrivilegeToDropProperty = DependencyProperty.Register("IsLackingPrivilegeToDrop", typeof(bool), typeof(BrowserItem), new PropertyMetadata(false));

		/// <summary>
		/// The UI configuration decides AutoExpandEmptyItems; compact mode turns it on. The animation flag comes from the UI
		/// configuration and stays false when none is available.
		/// </summary>
		static BrowserItem()
		{
			BrowserItem.AutoExpandEmptyItems = true;
			UiApplicationConfigurationBase uiApplicationConfigurationBase = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
			if (uiApplicationConfigurationBase != null)
			{
				BrowserItem.AutoExpandEmptyItems = uiApplicationConfigurationBase.Presentation.AutoExpandEmptyItems;
				BrowserItem.s_areAnimationsActive = !uiApplicationConfigurationBase.Animations.Disabled;
			}
			BrowserItem.AutoExpandEmptyItems |= FeatureAvailabilityManager.IsSecurityCenterCompact;
		}

		/// <summary>
		/// The children filter is installed before the entity state is copied. The state is copied
		/// between BeginInit and EndInit, so the icon-rebuild callbacks those assignments trigger
		/// return early. The expanding timer is created last.
		/// </summary>
		public BrowserItem(IWorkspace workspace, IEntityBrowserPresenter presenter, IBOEntity boEntity)
			: base(workspace.Proxy, boEntity)
		{
			this.m_workspace = workspace;
			if (workspace == null || workspace.Proxy == null || boEntity == null)
			{
				throw new ArgumentNullException();
			}
			this.m_children.CollectionChanged += this.OnCollectionChildren_CollectionChanged;
			this.m_presenter = (EntityBrowserPresenter)presenter;

			// Compact mode uses large icons, so the icon is rebuilt at 48×48 before anything else.
			if (FeatureAvailabilityManager.IsSecurityCenterCompact)
			{
				m_iconSize = ImageSize.Large;
				IconSize = new Size(48, 48);
				RebuildEntityIcon();
			}

			// GetDefaultView returns the view WPF keeps for this collection; the presenter's
			// FilterEntity decides which children count as visible.
			this.m_visibleChildren = CollectionViewSource.GetDefaultView(this.m_children);
			if (this.m_visibleChildren != null)
			{
				this.m_visibleChildren.Filter = new Predicate<object>(Presenter.FilterEntity);
				this.m_visibleChildren.Refresh();
			}
			try
			{
				this.BeginInit();
				if (m_boEntity != null)
				{
					m_entityIdentifier = m_boEntity.EntityGuid;
					IsFederated = m_boEntity.Synchronised;
					IsOffline = !m_boEntity.Running;
					HasWarnings = (m_boEntity.RunningState == RunningState.Warning);
					IsInMaintenance = ((IEntityLifeCycle)m_boEntity).IsInMaintenance;
				}
				IsSelectable = this.Presenter.IsSelectable(this);
				if (this.m_visibleChildren != null)
				{
					this.HasVisibleChildren = !this.m_visibleChildren.IsEmpty;
				}
			}
			finally
			{
				this.EndInit();
			}
			// A partition item scopes its own subtree: InsertChildrenAsync then keeps only
			// children that belong to this partition.
			if (IsPartition)
			{
				SpecificPartition = Guid;
			}
			// This DispatcherTimer constructor starts the timer, so it is stopped at once;
			// ExpandAsync starts it only when an expansion begins.
			m_isExpandingTimer = new DispatcherTimer(EntityBrowserBase.EntityBrowserDelayTimer, DispatcherPriority.Normal, OnIsExpandingTimerElapsed, Dispatcher);
			m_isExpandingTimer.Stop();
		}

		[ThreadStatic]
		public static BrowserItem s_emptyItem;

		private readonly EntityBrowserPresenter m_presenter;

		private readonly ICollectionView m_visibleChildren;

		protected DispatcherTimer m_isExpandingTimer;

		/// <summary>
		/// True between BeginInit and EndInit; RebuildEntityIcon does nothing while it is set.
		/// </summary>
		protected bool m_isInitializing;

		/// <summary>
		/// True while a check change comes from propagation rather than the user. It lets coercion
		/// accept a check on a non-checkable item and skips partial-check recomputation and
		/// presenter.SetCheck.
		/// </summary>
		protected bool m_isInternalCheck;

		private string m_path;

		private string m_pathHierarchy;

		protected IWorkspace m_workspace;

		private static bool s_areAnimationsActive;

		private bool? m_isVirtual;

		/// <summary>
		/// Used only by Empty; it leaves the entity and presenter unset.
		/// </summary>
		private BrowserItem()
		{
		}

		/// <summary>
		/// These static dependency-property callbacks forward to the matching instance method and
		/// ignore objects that are not BrowserItems.
		/// </summary>
		private static void OnPropertyCanExpandChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				entityBrowserItem.OnCanExpandChanged();
			}
		}

		private static void OnPropertyIsActiveChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				entityBrowserItem.OnIsActiveChanged();
			}
		}

		private static object OnPropertyIsCheckedCoerceValue(DependencyObject dep, object baseValue)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				return entityBrowserItem.OnIsCheckedCoerceValue((bool)baseValue);
			}
			return baseValue;
		}

		private static void OnPropertyIsCheckedChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				entityBrowserItem.OnIsCheckedChangedInternal();
			}
		}

		private static void OnPropertyIsExpandedChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				entityBrowserItem.OnIsExpandedChanged();
			}
		}

		private static object OnPropertyIsPartialCheckedCoerceValue(DependencyObject dep, object baseValue)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				return entityBrowserItem.OnIsPartialCheckedCoerceValue((bool)baseValue);
			}
			return baseValue;
		}

		private static void OnPropertyIsPartialCheckedChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				entityBrowserItem.OnIsPartialCheckedChanged();
			}
		}

		private static void OnPropertyParentChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
		{
			BrowserItem entityBrowserItem = dep as BrowserItem;
			if (entityBrowserItem != null)
			{
				entityBrowserItem.OnParentChanged();
			}
		}

		/// <summary>
		/// Without expansion the placeholder would show an expander that leads nowhere.
		/// </summary>
		protected void OnCanExpandChanged()
		{
			if (!CanExpand)
			{
				RemoveChild(Empty);
			}
		}

		protected override void OnHasWarningsChanged()
		{
			RebuildEntityIcon();
		}

		/// <summary>
		/// A name change refreshes the name, LogicalId and federation state inside an init block,
		/// so the icon is not rebuilt for each of them. A maintenance change calls UpdateIcon
		/// directly, without the checks that RebuildEntityIcon applies.
		/// </summary>
		protected override void OnInvalidated(ValidFlags flags)
		{
			base.OnInvalidated(flags);
			if (m_boEntity == null)
			{
				return;
			}
			if (flags.HasFlag(ValidFlags.Name))
			{
				try
				{
					BeginInit();
					Name = RetrieveName();
					LogicalId = m_boEntity.LogicalID;
					IsFederated = m_boEntity.Synchronised;
				}
				finally
				{
					EndInit();
				}
			}
			if (((flags.HasFlag(ValidFlags.MaintenanceMode)) && (m_boEntity.SupportsMaintenanceMode)))
			{
				IsInMaintenance = ((IEntityLifeCycle)m_boEntity).IsInMaintenance;
				UpdateIcon();
			}
		}

		/// <summary>
		/// Called when the 'IsActive' property has changed.
		/// </summary>
		protected void OnIsActiveChanged()
		{
			RebuildEntityIcon();
		}

		private void OnIsCheckedChangedInternal()
		{
			OnIsCheckedChanged();
			OnAfterIsCheckedChanged();
		}

		/// <summary>
		/// The same entity can appear in several places of the tree; the provider maps its Guid to
		/// every item. Each other copy clears its own partial state and its descendants' and
		/// recomputes its ancestors.
		/// </summary>
		protected virtual void OnAfterIsCheckedChanged()
		{
			IList<BrowserItem> browserItems = null;
			if (Presenter != null && Presenter.Provider != null)
			{
				if (Presenter.Provider.TryGetValue(Guid, out browserItems))
				{
					foreach (BrowserItem browserItem in browserItems)
					{
						if (browserItem != this)
						{
							browserItem.RemovePartialCheck();
						}
					}
				}
			}
		}

		/// <summary>
		/// Called when the 'IsChecked' property has changed.
		/// </summary>
		protected virtual void OnIsCheckedChanged()
		{
			bool isChecked = IsChecked;
			if (m_presenter == null || m_presenter.AutoCheckChildren)
			{
				foreach (BrowserItem entityBrowserItem in Children)
				{
					entityBrowserItem.InheritCheck(isChecked, true);
				}
			}
			if (!m_isInternalCheck)
			{
				RemovePartialCheck();
			}
			if (!m_isInternalCheck && m_presenter != null)
			{
				m_presenter.SetCheck(this);
			}
		}

		/// <summary>
		/// Called when the 'IsExpanded' property has changed. Implemented by derived classes.
		/// </summary>
		protected virtual void OnIsExpandedChanged()
		{
		}

		/// <summary>
		/// Called when the IsExpanding dispatcher timer has elapsed, meaning that the request takes more time than expected
		/// and we should display the spinning ball.
		/// </summary>
		private void OnIsExpandingTimerElapsed(object sender, EventArgs e)
		{
			// Fires only if expansion is still running after the browser delay. The spinner is
			// built once and only with animations on; the timer is stopped so it fires at most
			// once per expansion.
			if (ExpandingProgressCtl == null && s_areAnimationsActive)
			{
				ExpandingProgressCtl = new Lantedor.Windows.Controls.Animations.SpinningBallsAnimation()
				{
					Width = 16,
					Height = 16,
					BallsColor = new SolidColorBrush(Colors.White)
				};
			}
			m_isExpandingTimer.Stop();
			IsExpanding = true;
		}

		protected override void OnIsFederatedChanged()
		{
			RebuildEntityIcon();
		}

		protected override void OnIsOfflineChanged()
		{
			RebuildEntityIcon();
		}

		/// <summary>
		/// Acts only when partial state is cleared outside propagation: children are reset to this
		/// item's check state, and each child then runs its own full check handling. This also runs
		/// for ancestors whose partial state RemovePartialCheck clears, so clearing an ancestor
		/// re-applies its check state to all its children.
		/// </summary>
		protected void OnIsPartialCheckedChanged()
		{
			if (!IsPartialChecked)
			{
				if (!m_isInternalCheck)
				{
					if (m_presenter == null || m_presenter.AutoCheckChildren)
					{
						foreach (BrowserItem entityBrowserItem in Children)
						{
							entityBrowserItem.InheritCheck(IsChecked, false);
						}
					}
					RemovePartialCheck();
				}
			}
		}

		/// <summary>
		/// Level is fixed when the parent is assigned: a child of a root gets 1, a grandchild 2, a
		/// root 0.
		/// </summary>
		protected void OnParentChanged()
		{
			if (Parent != null)
			{
				Level = Parent.Level + 1;
				return;
			}
			Level = 0;
		}

		/// <summary>
		/// The tooltip falls back to the name only while it is empty, so a maintenance tooltip from
		/// UpdateToolTipText is not overwritten by a later rename.
		/// </summary>
		protected override void OnNameChanged()
		{
			base.OnNameChanged();
			DebugInfo = Name;
			if (string.IsNullOrEmpty(ToolTipText))
			{
				ToolTipText = Name;
			}
		}

		/// <summary>
		/// Clear raises Reset without OldItems, so the Reset branch clears the Guid set and
		/// presenter children in one step. A new item whose Guid is already present is skipped here
		/// and gets no parent link or presenter registration.
		/// </summary>
		private void OnCollectionChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			EntityBrowserPresenter presenter = Presenter;
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				m_setChildren.Clear();
				if (presenter != null)
				{
					presenter.RemoveChildren(this, false);
				}
			}
			if (e.NewItems != null)
			{
				foreach (BrowserItem entityBrowserItem in e.NewItems)
				{
					if (entityBrowserItem != null && m_setChildren.Add(entityBrowserItem.Guid))
					{
						entityBrowserItem.Parent = this;

						try
						{
							// The new child takes the check state as an internal change. It is
							// checked only when this item is fully checked: a checked but
							// partial-checked parent gives an unchecked child.
							entityBrowserItem.m_isInternalCheck = true;
							if (Presenter == null || Presenter.AutoCheckChildren)
							{
								entityBrowserItem.IsChecked = IsChecked && !IsPartialChecked;
							}
						}
						finally
						{
							entityBrowserItem.m_isInternalCheck = false;
						}

						if (presenter != null)
						{
							presenter.AddMember(entityBrowserItem);
						}
					}
				}
			}
			if (e.OldItems != null)
			{
				foreach (BrowserItem removedItem in e.OldItems)
				{
					if (removedItem != null)
					{
						m_setChildren.Remove(removedItem.Guid);
						if (presenter != null)
						{
							presenter.RemoveMember(removedItem, false);
						}
						removedItem.Parent = null;
					}
				}
			}
			// Skipped during bulk insertion; InsertChildrenAsync refreshes once at the end.
			if (m_allowRefresh && m_visibleChildren != null)
			{
				m_visibleChildren.Refresh();
				HasVisibleChildren = !m_visibleChildren.IsEmpty;
			}
		}

		/// <summary>
		/// Called when the user has double clicked on the item when the browser or widget is configured.
		/// </summary>
		public virtual void OnDoubleClick()
		{
		}

		public void BeginInit()
		{
			m_isInitializing = true;
		}

		/// <summary>
		/// Orders by entity Guid; any object that is not a BrowserItem compares as equal (0).
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is BrowserItem)
			{
				BrowserItem entityBrowserItem = obj as BrowserItem;
				return m_entityIdentifier.CompareTo(entityBrowserItem.m_entityIdentifier);
			}
			return 0;
		}

		/// <summary>
		/// Determines whether the specified child is present or not.
		/// </summary>
		public bool Contains(Guid guidChild)
		{
			return m_setChildren.Contains(guidChild);
		}

		public void EndInit()
		{
			m_isInitializing = false;
		}

		/// <summary>
		/// Returns true for the same reference or two nulls and false when only one is null;
		/// otherwise the result comes from x.Equals(y).
		/// </summary>
		public bool Equals(BrowserItem x, BrowserItem y)
		{
			if (x == y)
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}
			return x.Equals(y);
		}

		/// <summary>
		/// Hashes by entity Guid; for a null argument it falls back to this comparer's own hash.
		/// </summary>
		public int GetHashCode(BrowserItem obj)
		{
			if (obj != null)
			{
				return obj.m_entityIdentifier.GetHashCode();
			}
			return GetHashCode();
		}

		/// <summary>
		/// Returns the nearest parent first and the root last; a root returns an empty list.
		/// </summary>
		public List<BrowserItem> GetParents()
		{
			List<BrowserItem> parents = new List<BrowserItem>();
			for (BrowserItem entityBrowserItem = Parent; entityBrowserItem != null; entityBrowserItem = entityBrowserItem.Parent)
			{
				parents.Add(entityBrowserItem);
			}
			return parents;
		}

		/// <summary>
		/// Processes a double click event on the browser item.
		/// </summary>
		/// <returns>Indicates if the event was processed or not.</returns>
		public virtual bool HandleDoubleClick()
		{
			bool result = false;
			if (!IsExpanded && CanExpand)
			{
				BeginExpand();
				result = true;
			}
			else if (IsExpanded && CanCollapse && HasVisibleChildren)
			{
				Collapse();
				result = true;
			}
			return result;
		}

		public virtual void RemoveChild(BrowserItem item)
		{
			Children.Remove(item);
		}

		public override string ToString()
		{
			return string.Format("Name: {0}", Name);
		}

		/// <summary>
		/// Returns true and sets item to the child with the specified id if found, false and a null instance otherwise.
		/// </summary>
		public bool TryGetChild(Guid id, out BrowserItem item)
		{
			foreach (BrowserItem entityBrowserItem in m_children)
			{
				if ((entityBrowserItem).m_entityIdentifier == id)
				{
					item = entityBrowserItem;
					return true;
				}
			}
			item = null;
			return false;
		}

		/// <summary>
		/// Deleted entities are skipped. The state is refreshed inside an init block to avoid
		/// repeated icon rebuilds, and child presence is rechecked at the end.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (m_boEntity != null && !m_boEntity.Deleted)
			{
				try
				{
					BeginInit();
					IsFederated = m_boEntity.Synchronised;
					IsOffline = !m_boEntity.Running;
					HasWarnings = (m_boEntity.RunningState == RunningState.Warning);
					IsInMaintenance = ((IEntityLifeCycle)m_boEntity).IsInMaintenance;
					RefreshHasChildren();
				}
				finally
				{
					EndInit();
				}
			}
		}

		/// <summary>
		/// Does nothing unless a proxy exists and is logged on. The name is read before the work
		/// moves to the thread pool, and the tooltip is assigned after the await, on the caller's
		/// context.
		/// </summary>
		public virtual async Task UpdateToolTipText()
		{
			if ((Proxy != null) && (Proxy.Login.IsLoggedOn))
			{
				string toolTip = string.Empty;
				string name = Name;
				await Task.Run(() =>
				{
					toolTip = m_boEntity.GetEntityMaintenanceTooltip(name, m_workspace);
				});
				ToolTipText = toolTip;
			}
		}

		#region -- Protected Methods --

		/// <summary>
		/// The collection handler has already run when the partition is copied; the child uses it
		/// only later, when it expands and filters its own children.
		/// </summary>
		public void AddChild(BrowserItem childItem)
		{
			Children.Add(childItem);
			if (!childItem.IsPartition)
			{
				childItem.SpecificPartition = SpecificPartition;
			}
		}

		/// <summary>
		/// The presenter is marked as clearing a filter while children are removed, and its earlier
		/// flag is restored afterwards. Children are collapsed depth-first and leave the presenter
		/// but stay in Children. Each child records whether it was expanded before it is collapsed,
		/// so ExpandAsync can restore it.
		/// </summary>
		public virtual void Collapse()
		{
			//Do not collapse if the item is empty, hasn't visible children, can't collapse or already collapsed.
			if (IsEmpty || !HasVisibleChildren || !CanCollapse || !IsExpanded)
			{
				return;
			}

			bool isClearingFilter = m_presenter.IsClearingFilter;
			m_presenter.IsClearingFilter = true;
			foreach (BrowserItem item in Children)
			{
				item.ShouldExpandWithParent = item.IsExpanded;
				item.Collapse();
				m_presenter.RemoveMember(item, true);
			}
			m_presenter.IsClearingFilter = isClearingFilter;
			IsExpanded = false;
		}

		/// <summary>
		/// Starts the expansion flow and returns without waiting for it.
		/// </summary>
		public virtual void BeginExpand()
		{
			Callflow.BeginExecuteNow(ExpandAsync(), null);
		}

		/// <summary>
		/// Returns at once for an empty, non-expandable, expanded or already expanding item. It
		/// starts the spinner timer, removes the placeholder, optionally fetches children, then
		/// registers children with the presenter. If the fetch ends before the timer fires,
		/// IsExpanding never becomes true.
		/// </summary>
		public virtual IEnumerator<IContinuation> ExpandAsync()
		{
			//Do not expand if we can't expand, the item is empty or already expanding or already expanded.
			if (IsEmpty || (!CanExpand || IsExpanded || IsExpanding))
			{
				yield break;
			}

			m_isExpandingTimer.Start();
			RemoveChild(Empty);

			if (IsVirtual)
			{
				var insert = Callflow.CreateContinuation(InsertChildrenAsync(), true);
				yield return insert;
				insert.EndContinuation();

				// InsertChildrenAsync can stop early on the worker thread, so this switch makes
				// sure the presenter and dependency-property work below runs on the dispatcher.
				yield return DispatcherContinuation.Switch(Dispatcher);
			}

			foreach (BrowserItem item in Children)
			{
				if (!m_presenter.ContainsMember(item))
				{
					m_presenter.AddMember(item);
					if (item.ShouldExpandWithParent)
					{
						item.ShouldExpandWithParent = false;
						item.BeginExpand();
					}
				}
			}

			m_isExpandingTimer.Stop();
			IsExpanding = false;
			IsExpanded = true;
		}

		/// <summary>
		/// Walks parent links to the topmost ancestor; an item without a parent gets null rather
		/// than itself.
		/// </summary>
		protected BrowserItem GetRoot()
		{
			BrowserItem returnValue = this.Parent;
			BrowserItem child = returnValue;
			while (returnValue != null)
			{
				child = returnValue;
				returnValue = child.Parent;
			}
			return child;
		}

		protected IEnumerator<IContinuation> InsertChildrenAsync()
		{
			return InsertChildrenAsync(new List<Guid>());
		}

		/// <summary>
		/// Fetches child Guids on the worker thread, adds the forced Guids and prefetches them,
		/// then moves to the dispatcher to reconcile. For existing children {A, B} and fetched {B,
		/// C}, C is created and added, A is removed and B is updated.
		/// </summary>
		protected virtual IEnumerator<IContinuation> InsertChildrenAsync(IEnumerable<Guid> includedChildren)
		{
			yield return WorkerThreadContinuation.Switch(ExpandThread);

			var cont = Callflow.CreateContinuation(InternalExpandAsync(), true);
			yield return cont;
			cont.EndContinuation();

			var children = (HashSet<Guid>)cont.Result;

			// The entity does not support membership or returned no list; nothing changes, and the
			// flow ends on the worker thread.
			if (children == null)
			{
				yield break;
			}

			// Forces these Guids into the result even when the entity did not list them.
			foreach (Guid var in includedChildren)
			{
				if (!children.Contains(var))
				{
					children.Add(var);
				}
			}

			cont = Callflow.CreateContinuation(PrefetchEntities(children), true);
			yield return cont;
			cont.EndContinuation();

			yield return DispatcherContinuation.Switch(Dispatcher);

			// Adding many children one by one would refresh the filtered view each time; it is
			// refreshed once below.
			m_allowRefresh = false;
			var addedChildren = new HashSet<Guid>();
			var oldChildren = new HashSet<Guid>(m_setChildren);
			foreach (Guid child in children)
			{
				if (!oldChildren.Contains(child))
				{
					// A new child must not be excluded, must be loaded, must pass the
					// synchronised, shared and hidden rules, and must belong to this item's
					// partition when one is set. The provider can still refuse it.
					if ((Presenter.ExcludedEntities == null || !Presenter.ExcludedEntities.Contains(child)))
					{
						var entity = m_proxy.EntityManager.GetEntity<IBOEntity>(child);
						if (entity != null)
						{
							if (Presenter.AllowSynchronizedEntities || !entity.Synchronised)
							{
								if (Presenter.AllowSharedEntities || !entity.Shared)
								{
									if (!entity.HiddenFromUI)
									{
										if ((SpecificPartition == Guid.Empty) || IsPartition || (entity.Partitions.Contains(SpecificPartition)))
										{
											BrowserItem browserItem = this.m_presenter.Provider.CreateBrowserItem(entity);
											if (browserItem != null)
											{
												if (this.m_presenter.Provider.CanAddItem(browserItem))
												{
													AddChild(browserItem);
													addedChildren.Add(child);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			m_allowRefresh = true;
			RefreshHasChildren();

			// Children is copied first because RemoveChild changes the collection during the loop.
			var itemsToRemove = new BrowserItem[Children.Count];
			Children.CopyTo(itemsToRemove, 0);
			foreach (BrowserItem item in itemsToRemove)
			{
				if (!children.Contains(item.Guid))
				{
					try
					{
						item.IsUpdating = true;
						RemoveChild(item);
					}
					finally
					{
						item.IsUpdating = false;
					}
				}
			}

			// Children added in this pass were just prefetched and built, so only the surviving
			// older ones are refreshed.
			foreach (BrowserItem entityBrowserItem in Children)
			{
				if (!addedChildren.Contains(entityBrowserItem.Guid))
				{
					entityBrowserItem.Update();
				}
			}
		}

		/// <summary>
		/// Produces no result when the entity lacks membership or has no children list;
		/// InsertChildrenAsync then stops.
		/// </summary>
		protected virtual IEnumerator<IContinuation> InternalExpandAsync()
		{
			yield return WorkerThreadContinuation.Switch(ExpandThread);

			if (m_boEntity != null && m_boEntity.SupportsMembership)
			{
				var fetchedChildren = this.m_boEntity.HierarchicalChildren;
				if (fetchedChildren != null)
				{
					yield return new CallFlowReturn(new HashSet<Guid>(fetchedChildren));
				}
			}
		}

		/// <summary>
		/// Non-checkable items cannot be checked by the user, but internal propagation can still
		/// check them.
		/// </summary>
		protected virtual bool OnIsCheckedCoerceValue(bool value)
		{
			if (!IsCheckable && !m_isInternalCheck)
			{
				return false;
			}
			return value;
		}

		/// <summary>
		/// Runs on the worker thread. The first bulk query loads each child with its type-specific
		/// flags and notes encoder devices and access points. A second query, sent only when it has
		/// entries, loads the cameras of those encoders and the access point groups of those access
		/// points. A null list throws after the switch.
		/// </summary>
		protected virtual IEnumerator<IContinuation> PrefetchEntities(IEnumerable<Guid> lst)
		{
			yield return WorkerThreadContinuation.Switch(ExpandThread);
			if (lst == null)
				throw new ArgumentNullException();

			var unitIdList = new List<Guid>();
			var zoneIdList = new List<Guid>();

			PrefetchHelper.PrefetchEntitiesStandard(m_proxy, lst, PrefetchHelper.PROPERTY_MASK_DEFAULT);
			var bulkQuery = new EntityGuidQuery();
			foreach (Guid guid in lst)
			{
				var child = m_proxy.EntityManager.GetEntity<IBOEntity>(guid);
				if (child != null)
				{
					var validFlags = GetChildPrefetchFlags(child);
					bulkQuery.AddQuery(guid, child.Type, validFlags);

					if (child.Type == EntityType.Device)
					{
						var device = (IBODevice)child;
						if (device.DeviceType == DeviceType.Encoder)
						{
							unitIdList.Add(device.EntityGuid);
						}
					}

					if (child.Type == EntityType.AccessPoint)
					{
						zoneIdList.Add(child.EntityGuid);
					}
				}
			}

			AsyncContinuation asyncContinuation = new AsyncContinuation();
			Proxy.EntityManager.BeginEntityQuery(bulkQuery, asyncContinuation.Callback, null);
			yield return asyncContinuation;
			Proxy.EntityManager.EndEntityQuery(asyncContinuation.CallbackValue);

			var secondBulkQuery = new EntityGuidQuery();
			foreach (Guid unitGuid in unitIdList)
			{
				var unit = m_proxy.EntityManager.GetEntity<IBOVideoEncoderDevice>(unitGuid);
				if (unit != null)
				{
					if (unit.CameraId != Guid.Empty)
					{
						secondBulkQuery.AddQuery(unit.CameraId, EntityType.Camera, ValidFlags.MaintenanceMode | ValidFlags.EntityType | ValidFlags.FlagsMask);
					}
				}
			}

			foreach (Guid zoneGuid in zoneIdList)
			{
				var zone = m_proxy.EntityManager.GetEntity<IBOAccessPoint>(zoneGuid);
				if (zone != null)
				{
					var apg = m_proxy.EntityManager.GetEntity<IBOEntity>(zone.GetParentAPG());
					if (apg != null && apg.Type == EntityType.AccessPointGroup)
					{
						secondBulkQuery.AddQuery(apg.EntityGuid, apg.Type, ValidFlags.PartitionList | ValidFlags.MaintainedModeBy);
					}
				}
			}
			if (secondBulkQuery.QueryData.Count > 0)
			{
				asyncContinuation = new AsyncContinuation();
				Proxy.EntityManager.BeginEntityQuery(secondBulkQuery, asyncContinuation.Callback, null);
				yield return asyncContinuation;
				Proxy.EntityManager.EndEntityQuery(asyncContinuation.CallbackValue);
			}

		}

		/// <summary>
		/// Skipped while initializing, when the entity is missing or deleted, or without a proxy.
		/// </summary>
		protected virtual void RebuildEntityIcon()
		{
			if (m_proxy != null && m_boEntity != null && !m_isInitializing && !m_boEntity.Deleted)
			{
				UpdateIcon();
			}
		}

		/// <summary>
		/// For an expanded item with membership, one synchronous query asks which children have
		/// visible children. Expanded matches are refreshed, collapsed matches get the placeholder,
		/// and the rest are emptied. It returns before the final view refresh when no collapsed
		/// child needs the query.
		/// </summary>
		protected void RefreshHasChildren()
		{
			if (AutoExpandEmptyItems)
			{
				if (PreQueryChildren)
				{
					if (IsExpanded)
					{
						var itemsToFetch = new List<Guid>();
						foreach (BrowserItem item in m_children)
						{
							if (!item.IsExpanded && item.PreQueryChildren)
							{
								itemsToFetch.Add(item.Guid);
							}
						}

						if (itemsToFetch.Count == 0)
						{
							return;
						}

						var query = new EntityChildPresenceQuery();
						query.EntityTypes.AddRange(Presenter.EntityTypes);
						query.ParentEntities.AddRange(m_setChildren);
						query.ExcludeHiddenFromUIEntities = true;
						query.ExcludeOfflineEntities = !Presenter.AreOfflineEntitiesShown;

						var parents = new List<Guid>();
						SystemError error = null;
						int diagnostic = 0;
						if (Proxy.EntityManager.EntityQuery(query, out parents, out error, out diagnostic))
						{
							var hashSet = new HashSet<Guid>(parents);
							foreach (BrowserItem item in Children)
							{
								if (item.PreQueryChildren)
								{
									if (hashSet.Contains(item.Guid))
									{
										if (item.IsExpanded)
										{
											item.CompleteExpand();
										}
										else
										{
											item.Children.Add(Empty);
										}
									}
									else if (AutoExpandEmptyItems)
									{
										item.Children.Clear();
									}
								}
							}
						}
					}
				}
			}
			if (m_visibleChildren != null)
			{
				m_visibleChildren.Refresh();
				HasVisibleChildren = !m_visibleChildren.IsEmpty;
			}
		}

		/// <summary>
		/// The default ignore flag makes the change internal; the flag is always reset afterwards,
		/// even if the assignment throws.
		/// </summary>
		protected internal void InheritCheck(bool isChecked, bool ignoreCheckStateChange = true)
		{
			try
			{
				m_isInternalCheck = ignoreCheckStateChange;
				IsChecked = isChecked;
			}
			finally
			{
				m_isInternalCheck = false;
			}
		}

		protected internal void CompleteExpand()
		{
			CompleteExpand(new List<Guid>());
		}

		/// <summary>
		/// Refreshes children without the guards in ExpandAsync, so it also works on an item that
		/// is already expanded, as RefreshHasChildren needs.
		/// </summary>
		protected internal void CompleteExpand(IEnumerable<Guid> includedChildren)
		{
			Callflow.BeginExecuteNow(CompleteExpandAsync(includedChildren), null);
		}

		protected internal IEnumerator<IContinuation> CompleteExpandAsync()
		{
			return CompleteExpandAsync(new List<Guid>());
		}

		/// <summary>
		/// The flow switches to the dispatcher before ending the inner flow, because IsExpanded is
		/// a dependency property; the item is marked expanded even when no children were fetched.
		/// </summary>
		protected internal IEnumerator<IContinuation> CompleteExpandAsync(IEnumerable<Guid> includedChildren)
		{
			var cont = Callflow.CreateContinuation(InsertChildrenAsync(includedChildren), true);
			yield return cont;
			// IsExpanded is a dependency property and must be changed on the UI
			yield return DispatcherContinuation.Switch(Dispatcher);
			cont.EndContinuation();
			IsExpanded = true;
		}

		#endregion

		/// <summary>
		/// Clears only this item's path caches; descendants keep theirs until their own ResetState.
		/// </summary>
		internal void ResetState()
		{
			m_path = null;
			m_pathHierarchy = null;
		}

		#region -- Private Methods --

		/// <summary>
		/// Starts with name, type, synchronisation, flags and notification bits. It then adds the
		/// hierarchical mask for hierarchical types and LogicalId for the others, and applies
		/// per-type changes. A non-hierarchical Door, for example, gets LogicalId and
		/// ZoneAssignment, while an ExternalSector loses LogicalId.
		/// </summary>
		protected virtual ValidFlags GetChildPrefetchFlags(IBOEntity child)
		{
			var flags = ValidFlags.Name | ValidFlags.EntityType | ValidFlags.Synchronised | ValidFlags.FlagsMask | ValidFlags.NotifyChanged;

			if (GlobalTypes.HierarchichalEntityTypes.Contains(child.Type))
			{
				flags |= ValidFlags.HierarchicalMaskInstanceMethod;
			}
			else
			{
				//Logical ID is mandatory for ordering public holiday types using drag and drop
				flags |= ValidFlags.LogicalId;
			}

			switch (child.Type)
			{
				case EntityType.Holiday:
					flags |= ValidFlags.LogicalId;
					break;
				case EntityType.Door:
					flags |= ValidFlags.ZoneAssignment;
					break;
				case EntityType.ExternalSector:
					//Hack for Drag and Drop of APG children within browsers
					flags &= ~ValidFlags.LogicalId;
					break;
				default:
					break;
			}
			return flags;
		}

		/// <summary>
		/// With parent auto-check turned off, partial check is always coerced to false.
		/// </summary>
		protected virtual bool OnIsPartialCheckedCoerceValue(bool value)
		{
			if (m_presenter != null && !m_presenter.AutoCheckParent)
			{
				return false;
			}
			return value;
		}

		/// <summary>
		/// Clears partial state on this item and its loaded subtree, then walks up the tree. An
		/// ancestor becomes partial when any child of a type the presenter lists is partial or
		/// differs from it in check state: a checked parent with one checked and one unchecked
		/// child becomes partial. Children of other types are ignored.
		/// </summary>
		protected virtual void RemovePartialCheck()
		{
			IsPartialChecked = false;
			RemoveChildPartialCheck(this);
			for (BrowserItem entityBrowserItem = Parent; entityBrowserItem != null; entityBrowserItem = entityBrowserItem.Parent)
			{
				bool isPartialChecked = false;
				foreach (BrowserItem item in entityBrowserItem.Children)
				{
					if (item.Entity != null)
					{
						if (this.Presenter.EntityTypes.Contains(item.Entity.Type))
						{
							if (item.IsPartialChecked || item.IsChecked != entityBrowserItem.IsChecked)
							{
								isPartialChecked = true;
								break;
							}
						}
					}
				}
				entityBrowserItem.IsPartialChecked = isPartialChecked;
			}
		}

		/// <summary>
		/// Recurses only through children already loaded; unloaded descendants are not affected.
		/// </summary>
		private void RemoveChildPartialCheck(BrowserItem item)
		{
			foreach (BrowserItem childItem in item.Children)
			{
				childItem.IsPartialChecked = false;
				RemoveChildPartialCheck(childItem);
			}
		}

		#endregion
	}
}
