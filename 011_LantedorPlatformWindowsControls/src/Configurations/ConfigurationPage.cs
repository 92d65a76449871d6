/*
 * Acts as the abstract base for configuration task pages. It reads the ConfigurationPageAttribute
 * on the concrete page type to build navigation bar items for entity types, sub-tasks, custom
 * items and roles, hiding those the logged-on user may not see, and mirrors the selected item's
 * entity types, roles, custom items and view types into its own properties. Browser selection
 * arrives through SelectedItems, which picks one displayed entity. DisplayedEntity can then switch
 * the navigation item to one matching that entity's type, with flags guarding against the feedback
 * loop this creates. Switching items, deleting, closing or logging off all pass through
 * EndModifications, which prompts about unsaved changes first. The page also handles the commit,
 * rollback and camera preview commands, and it saves the selected sub-task so that
 * BuildNavigationBarItems can restore it when it runs after ApplySerializationData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Synergis.Windows.Data.Pages;
using Lantedor.VideoSurveillance.Interfaces.Controls;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Forms;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    using Common = Lantedor.Sentinel.Resources.TLanguage;
    using Define = Lantedor.Sentinel.Common.Config.Define;
    using Priviledge = Lantedor.Synergis.Common.Enumerations.Privilege;

    /// <summary>
    /// Base class for presenting entities of a specific type
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityDesk)]
    public abstract class ConfigurationPage : PageLayoutBase, IConfigurationPage
    {
        #region Dependency Properties

        /// <summary>
        /// Represents the ActiveViewType dependency property
        /// </summary>
        private static readonly DependencyPropertyKey ActiveViewTypePropertyKey = DependencyProperty.RegisterReadOnly("ActiveViewType", typeof(Type), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyActiveViewTypeChanged));

        /// <summary>
        /// Represents the CurrentTabPage dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentTabPageProperty = DependencyProperty.Register("CurrentTabPage", typeof(IConfigurationTabPage), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyCurrentTabPageChanged));

        /// <summary>
        /// Represents the CustomItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomItemProperty = DependencyProperty.Register("CustomItem", typeof(NavigationBarItem), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyCustomItemChanged));

        /// <summary>
        /// Represents the DefaultViewType dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey DefaultViewTypePropertyKey = DependencyProperty.RegisterReadOnly("DefaultViewType", typeof(Type), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyDefaultViewTypeChanged));

        /// <summary>
        /// Represents the DisplayedEntity dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayedEntityProperty = DependencyProperty.Register("DisplayedEntity", typeof(Guid), typeof(ConfigurationPage), new PropertyMetadata(OnPropertyDisplayedEntityChanged));

        /// <summary>
        /// Represents the EntityBrowserContextMenuProvider dependency property.
        /// </summary>
        public static readonly DependencyProperty EntityBrowserContextMenuProviderProperty = DependencyProperty.Register("EntityBrowserContextMenuProvider", typeof(IEntityBrowserMenuProvider), typeof(ConfigurationPage), new PropertyMetadata(null));

        /// <summary>
        /// Represents the IsShowPartitionsEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShowPartitionsEnabledProperty = DependencyProperty.Register("IsShowPartitionsEnabled", typeof(bool), typeof(ConfigurationPage), new PropertyMetadata(false, OnPropertyIsShowPartitionsEnabledChanged));

        /// <summary>
        /// Represents the NavigationBarItem dependency property.
        /// </summary>
        public static readonly DependencyProperty NavigationBarItemProperty = DependencyProperty.Register("NavigationBarItem", typeof(ConfigToolNavigationBarItem), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyNavigationBarItemChanged, OnPropertyNavigationBarItemCoerceValue));

        /// <summary>
        /// Represents the PartitionViewType dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey PartitionViewTypePropertyKey = DependencyProperty.RegisterReadOnly("PartitionViewType", typeof(Type), typeof(ConfigurationPage), new PropertyMetadata(null, OnPropertyPartitionViewTypeChanged));

        #endregion

        #region Fields

        /// <summary>
        /// List of available custom items
        /// </summary>
        protected readonly ObservableCollection<NavigationBarItem> m_customItems = new ObservableCollection<NavigationBarItem>();

        /// <summary>
        /// List of available sub-tasks
        /// </summary>
        protected readonly ObservableCollection<ConfigToolNavigationBarItem> m_navigationItems = new ObservableCollection<ConfigToolNavigationBarItem>();
        /// <summary>
        /// Entity types of the selected navigation item. OnNavigationBarItemChanged refills it and
        /// the EntityTypes property returns it directly, so callers holding that reference see it
        /// change whenever the navigation item changes.
        /// </summary>
        private readonly EntityTypeCollection m_entityTypes = new EntityTypeCollection();
        /// <summary>
        /// Role type Guids of the selected navigation item, refilled by OnNavigationBarItemChanged
        /// and handed out as the mutable RoleTypes list.
        /// </summary>
        private readonly List<Guid> m_roleTypes = new List<Guid>();
        /// <summary>
        /// Guids of the current browser selection, in the same order as m_selectedItems;
        /// SetSelectedItems clears and refills both together so the two lists stay parallel.
        /// </summary>
        private readonly List<Guid> m_selectedEntities = new List<Guid>();
        /// <summary>
        /// Browser items of the current selection; SelectedItems returns this list itself rather
        /// than a copy.
        /// </summary>
        private readonly List<BrowserItem> m_selectedItems = new List<BrowserItem>();

        /// <summary>
        /// Created on first use by the Deleter property with its two event handlers attached;
        /// Dispose detaches them and disposes it, so other code should go through Deleter instead
        /// of reading this field.
        /// </summary>
        private EntityDeleter m_entityDeleter;
        /// <summary>
        /// Name captured right after the default resources are applied; once non-empty,
        /// OnNameCoerceValue forces every later Name assignment back to this value.
        /// </summary>
        private string m_defaultName;
        /// <summary>
        /// True only while InternallySelectNavigationBarItem assigns NavigationBarItem.
        /// OnDisplayedEntityChanged and SetSelectedItems check it so that a selection or
        /// displayed-entity change caused by switching items does not pick yet another item or
        /// displayed entity.
        /// </summary>
        private bool m_isSelectingNavigationBarItem;
        /// <summary>
        /// Remembers that a camera preview was requested, so SetSelectedItems opens a preview again
        /// when another camera is selected; ClosePreviewControl resets it to false.
        /// </summary>
        private bool m_isInPreviewVideoMode;
        /// <summary>
        /// Sub-task restored from serialization data, either an EntityType or a SubTask;
        /// BuildNavigationBarItems selects it once and then sets it back to null.
        /// </summary>
        private object m_taskToSelect;
        /// <summary>
        /// The view created once by CreateView and returned on every later call; PreviewControl
        /// reads and writes through it and Dispose releases it.
        /// </summary>
        protected System.Windows.Controls.UserControl m_view;

        /// <summary>
        /// Flag to prevent infinite loop when we change the displayed entity from a different place.
        /// </summary>
        private bool m_isUpadatingDisplayedEntity;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the view that is currently displayed.
        /// </summary>
        public Type ActiveViewType
        {
            // Read through the key's public DependencyProperty; writing needs the key, so only
            // this class and derived classes can set the active view type.
            get { return (Type)GetValue(ActiveViewTypePropertyKey.DependencyProperty); }
            protected set { SetValue(ActiveViewTypePropertyKey, value); }
        }

        /// <summary>
        /// Derived pages may override this to return true; the base page never requests that the
        /// first entity be selected.
        /// </summary>
        public virtual bool AutoSelectFirstEntity
        {
            get { return false; }
        }

        /// <summary>
        /// Not virtual and always false, so a configuration page built on this base does not offer
        /// saving as a task.
        /// </summary>
        public bool CanExecuteSaveAsTask
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the current tab page.
        /// </summary>
        public IConfigurationTabPage CurrentTabPage
        {
            get { return (IConfigurationTabPage)GetValue(CurrentTabPageProperty); }
            set { SetValue(CurrentTabPageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the custom item.
        /// </summary>
        /// <value>The custom item.</value>
        public NavigationBarItem CustomItem
        {
            get { return (NavigationBarItem)GetValue(CustomItemProperty); }
            set { SetValue(CustomItemProperty, value); }
        }

        /// <summary>
        /// Gets the list of available custom <see cref="NavigationBarItem"/>.
        /// </summary>
        public ReadOnlyObservableCollection<NavigationBarItem> CustomItems { get; private set; }

        /// <summary>
        /// Gets the type of the default view when <see cref="IsShowPartitionsEnabled"/> is false.
        /// </summary>
        public Type DefaultViewType
        {
            get { return (Type)GetValue(DefaultViewTypePropertyKey.DependencyProperty); }
            protected set { SetValue(DefaultViewTypePropertyKey, value); }
        }

        /// <summary>
        /// Setting this runs OnDisplayedEntityChanged through the property callback, which may
        /// switch the navigation item to match the entity's type. DisplayEntity wraps the
        /// assignment with a re-entry guard and a switch to the partition view.
        /// </summary>
        public Guid DisplayedEntity
        {
            get { return (Guid)GetValue(DisplayedEntityProperty); }
            set { SetValue(DisplayedEntityProperty, value); }
        }

        public IEntityBrowserMenuProvider EntityBrowserContextMenuProvider
        {
            get { return (IEntityBrowserMenuProvider)GetValue(EntityBrowserContextMenuProviderProperty); }
            set { SetValue(EntityBrowserContextMenuProviderProperty, value); }
        }

        /// <summary>
        /// Returns the live collection, not a snapshot; its contents are replaced each time the
        /// navigation item changes.
        /// </summary>
        public IEntityTypeCollection EntityTypes { get { return m_entityTypes; } }

        /// <summary>
        /// Gets or sets if the configuration is in dirty state.
        /// </summary>
        public bool IsConfigurationDirty { get; set; }

        /// <summary>
        /// Gets if the current page is deleting entities.
        /// </summary>
        public bool IsDeleting { get; private set; }

        /// <summary>
        /// Renaming is refused here, and OnNameCoerceValue also pins the name once default
        /// resources have been applied.
        /// </summary>
        public override bool IsRenamable { get { return false; } }

        /// <summary>
        /// FillSerializationData and ApplySerializationData rely on this to save and restore the
        /// selected sub-task.
        /// </summary>
        public override bool IsSerializable { get { return true; } }

        /// <summary>
        /// Changing this only raises IsShowPartitionsEnabledChanged; ActiveViewType is not
        /// recomputed until UpdateActiveView runs. The two view type callbacks read it to decide
        /// whether a new view type becomes active right away.
        /// </summary>
        public bool IsShowPartitionsEnabled
        {
            get { return (bool)GetValue(IsShowPartitionsEnabledProperty); }
            set { SetValue(IsShowPartitionsEnabledProperty, value); }
        }

        /// <summary>
        /// Every assignment goes through OnPropertyNavigationBarItemCoerceValue, which calls
        /// EndModifications first. If pending changes are not resolved, the current item is kept,
        /// the value does not change, and the change callback does not run.
        /// </summary>
        public ConfigToolNavigationBarItem NavigationBarItem
        {
            get { return (ConfigToolNavigationBarItem)GetValue(NavigationBarItemProperty); }
            set { SetValue(NavigationBarItemProperty, value); }
        }

        /// <summary>
        /// Read-only wrapper over m_navigationItems, so items added or removed through the
        /// protected methods appear here at once.
        /// </summary>
        public ReadOnlyObservableCollection<ConfigToolNavigationBarItem> NavigationBarItems { get; private set; }

        /// <summary>
        /// Gets the type of the partition view when <see cref="IsShowPartitionsEnabled"/> is true.
        /// </summary>
        public Type PartitionViewType
        {
            get { return (Type)GetValue(PartitionViewTypePropertyKey.DependencyProperty); }
            protected set { SetValue(PartitionViewTypePropertyKey, value); }
        }

        /// <summary>
        /// Lives on the view, not on the page: it exists only when m_view implements
        /// IVideoPreviewSupport. Otherwise the getter returns null and the setter does nothing, so
        /// before CreateView runs, or with another kind of view, there is no preview.
        /// </summary>
        private IEntityPreviewControl PreviewControl
        {
            get
            {
                if (m_view is IVideoPreviewSupport)
                {
                    return ((IVideoPreviewSupport)m_view).VideoPreviewControl;
                }
                return null;
            }

            set
            {
                if (m_view is IVideoPreviewSupport)
                {
                    ((IVideoPreviewSupport)m_view).VideoPreviewControl = value;
                }
            }
        }

        /// <summary>
        /// Read from the workspace on each access, so it always reflects the workspace's current
        /// proxy.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            get { return Workspace.Proxy; }
        }

        public IList<Guid> RoleTypes { get { return m_roleTypes; } }

        public IList<Guid> SelectedEntities { get { return m_selectedEntities; } }

        /// <summary>
        /// The getter returns the live list; the setter replaces its contents through
        /// SetSelectedItems, which also updates the displayed entity and the preview.
        /// </summary>
        public IList<BrowserItem> SelectedItems
        {
            get { return m_selectedItems; }
            set { SetSelectedItems(value); }
        }

        /// <summary>
        /// Gets if the instance suports editing partitions
        /// </summary>
        public bool SupportsPartitions
        {
            get
            {
                // True when either view type is EntityBrowserPartitionView or derives from it. For
                // example, a null DefaultViewType with a PartitionViewType derived from
                // EntityBrowserPartitionView gives true, while two unrelated view types give
                // false.
                return (DefaultViewType != null && (DefaultViewType.IsSubclassOf(typeof(EntityBrowserPartitionView)) || DefaultViewType == typeof(EntityBrowserPartitionView))) ||
                    (PartitionViewType != null && (PartitionViewType.IsSubclassOf(typeof(EntityBrowserPartitionView)) || PartitionViewType == typeof(EntityBrowserPartitionView)));
            }
        }

        /// <summary>
        /// Gets the type of the task.
        /// </summary>
        /// <value>The type of the task.</value>
        public Type TaskType
        {
            // The runtime type of the concrete derived page, not ConfigurationPage itself.
            get { return GetType(); }
        }

        public Guid UserTask { get; set; }

        /// <summary>
        /// Gets or sets the task role categories.
        /// </summary>
        /// <value>The task role categories.</value>
        public List<string> TaskRoleCategories { get; set; }

        /// <summary>
        /// Gets a value indicating whether the top pane of the task is shown.
        /// </summary>
        protected virtual bool ShowTopPane
        {
            // Read once by CreateView when the view is built; an override that changes its answer
            // later does not affect an existing view.
            get { return true; }
        }

        /// <summary>
        /// Gets the supported entity types for this configuration page.
        /// </summary>
        protected IEntityTypeCollection SupportedEntityTypes
        {
            get
            {
                // A new collection is built on every call. It is empty when the page type carries
                // no ConfigurationPageAttribute or more than one, because
                // GetConfigurationPageAttribute returns null in both cases.
                ConfigurationPageAttribute attribute = GetConfigurationPageAttribute();

                if (attribute != null)
                {
                    return new EntityTypeCollection(attribute.SupportedEntityTypes);
                }

                return new EntityTypeCollection();
            }
        }

        /// <summary>
        /// Gets the supported role types for this configuration page.
        /// </summary>
        protected IList<ExternalSystemType> SupportedRoleTypes
        {
            get
            {
                // Like SupportedEntityTypes, this is rebuilt from the attribute on each call and
                // is empty when there is no single ConfigurationPageAttribute.
                ConfigurationPageAttribute attribute = GetConfigurationPageAttribute();

                if (attribute != null)
                {
                    return new List<ExternalSystemType>(attribute.SupportedRoleTypes);
                }

                return new List<ExternalSystemType>();
            }
        }

        object IConfigurationPage.CurrentTabPage
        {
            get { return CurrentTabPage; }
            // A value that is not an IConfigurationTabPage becomes null, which clears the current
            // tab page instead of failing.
            set { CurrentTabPage = value as IConfigurationTabPage; }
        }

        IList IConfigurationPage.CustomItems
        {
            get { return CustomItems; }
        }

        private EntityDeleter Deleter
        {
            get
            {
                // Built on first access so the deleter is only created, initialized with the
                // workspace and subscribed when deletion is actually needed.
                if (m_entityDeleter == null)
                {
                    m_entityDeleter = new EntityDeleter();
                    m_entityDeleter.Initialize(Workspace);
                    m_entityDeleter.DeleteCompleted += OnDeleteCompleted;
                    m_entityDeleter.ProxyEntityUpdateFailed += OnDeleterUpdateFailed;
                }

                return m_entityDeleter;
            }
        }

        IList IConfigurationPage.NavigationBarItems
        {
            get { return NavigationBarItems; }
        }

        IEnumerable IConfigurationPage.SelectedItems
        {
            get { return SelectedItems; }
            // Anything other than an IList<BrowserItem> becomes null, which SetSelectedItems
            // treats as an empty selection.
            set { SetSelectedItems(value as IList<BrowserItem>); }
        }

        public virtual bool HidePartitionCreation
        {
            /// Partition creation voluntarly disabled from config pages.
            get { return true; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the <see cref="ActiveViewType"/> property is changed.
        /// </summary>
        public event EventHandler ActiveViewTypeChanged;

        /// <summary>
        /// Occurs when the current tab page has been changed.
        /// </summary>
        public event EventHandler<CurrentTabPageChangedEventArgs> CurrentTabPageChanged;

        /// <summary>
        /// Occurs when the current tab page has been changed.
        /// </summary>
        public event EventHandler<CurrentTabPageChangedEventArgs> CurrentCustomItemTabPageChanged;

        /// <summary>
        /// Occurs when a call to one of the delete entities function has returned.
        /// </summary>
        public event EventHandler<DeleteCompletedEventArgs> DeleteCompleted;

        /// <summary>
        /// Occurs when the displayed entity changes.
        /// </summary>
        public event EventHandler DisplayedEntityChanged;

        /// <summary>
        /// Occurs when the configuration of an entity must be reloaded.
        /// </summary>
        public event EventHandler<LoadConfigurationEventArgs> LoadConfiguration;

        /// <summary>
        /// Occurs when the browser must be refreshed.
        /// </summary>
        public event EventHandler<RefreshRequiredEventArgs> RefreshRequired;

        /// <summary>
        /// Occurs when the entity browser is requesting that the selected entity be renamed.
        /// </summary>
        public event EventHandler RenameSelectedEntityRequested;

        /// <summary>
        /// Occurs when the selected entities changes.
        /// </summary>
        public event EventHandler SelectedEntitiesChanged;

        /// <summary>
        /// Occurs when the showPartitions state is changed
        /// </summary>
        public event EventHandler IsShowPartitionsEnabledChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationPage"/> class.
        /// </summary>
        protected ConfigurationPage()
        {
            // The read-only wrappers are created once over the protected collections, so derived
            // pages change m_customItems and m_navigationItems and bound views see the change.
            CustomItems = new ReadOnlyObservableCollection<NavigationBarItem>(m_customItems);
            NavigationBarItems = new ReadOnlyObservableCollection<ConfigToolNavigationBarItem>(m_navigationItems);

            // Starts empty. BuildNavigationBarItems appends the attribute's categories, and
            // AddNavigationBarItem reads them to merge extra roles into role-based items.
            TaskRoleCategories = new List<string>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds the configuration page context menu.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="selectedEntities">The selected entities.</param>
        public void BuildConfigurationPageContextMenu(IList items, IList<Guid> selectedEntities)
        {
            // The partition menu entries appear only when this page has a partition view type.
            if (PartitionViewType != null)
            {
                // Both conditions must hold: at least one root partition exists in the system
                // configuration, and the feature manager reports the given feature identifier as
                // available.
                bool featureLicensed = Proxy.EntityManager.SystemConfiguration.RootPartitions.Count > 0 && FeatureAvailabilityManager.Instance.IsAvailable("9260e773-4d06-4778-99e6-a638b2e4e6e1");

                if (featureLicensed)
                {
                    // Show Partitions menu item.
                    MenuItem partitionItem = new MenuItem();
                    partitionItem.Header = Common.GetString(10864);
                    partitionItem.IsCheckable = true;
                    // InputGestureText only shows the shortcut text beside the header; it does not
                    // register a key binding.
                    partitionItem.InputGestureText = "F4";

                    // The two-way binding lets ticking the menu item write
                    // IsShowPartitionsEnabled, and shows the current state of that property as the
                    // check mark.
                    Binding binding = new Binding { Source = this, Mode = BindingMode.TwoWay, Path = new PropertyPath(IsShowPartitionsEnabledProperty.Name) };
                    partitionItem.SetBinding(MenuItem.IsCheckedProperty, binding);

                    // The check item and then its separator are appended to the caller's list,
                    // after whatever entries the caller has already placed there.
                    items.Add(partitionItem);

                    // Partition separator.
                    Separator partitionSeparator = new Separator();
                    partitionSeparator.Style = (Style)System.Windows.Application.Current.Resources["PianoGlassMenuSeparator"];
                    items.Add(partitionSeparator);
                }
            }
        }

        /// <summary>
        /// Checks each entity in order for the access level needed to alter it. For a shared
        /// partition, it shows one warning for the whole call.
        /// </summary>
        public bool CanAlterEntitiesInPartition(Guid currentUserGuid, IList<IBOEntity> entities, IBOPartition partition, bool insert)
        {
            bool warned = false; ;
            foreach (IBOEntity entity in entities)
            {
                // A single entity without sufficient access stops the whole operation with an
                // error, even when the user already accepted the shared-partition warning for
                // earlier entities.
                if (Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.IndirectReconfigure, entity.EntityGuid))
                {
                    if (partition.Shared)
                    {
                        // The warning is shown at most once per call; after the user accepts it,
                        // later entities are checked only for access.
                        if (!warned)
                        {
                            string message = Common.GetString(7819);
                            if (insert)
                            {
                                // When inserting, the message depends on whether the entity is
                                // itself a partition; for other operations the first message is
                                // kept.
                                message = Common.GetString(entity.Type == EntityType.Partition ? 10827 : 7818);
                            }

                            EmoMessageBoxResult result = EmoMessageBox.Show(message, string.Empty, Common.GetString(3381),
                                Common.GetString(18), EmoMessageBoxImage.Warning, EmoMessageBoxInput.Yes);

                            // Only an explicit No aborts; any other answer from the message box
                            // lets the loop continue.
                            if (result.Input == EmoMessageBoxInput.No)
                            {
                                return false;
                            }

                            warned = true;
                        }
                    }
                }
                else
                {
                    EmoMessageBox.Show(Common.GetString(2338), string.Empty, Common.GetString(19), EmoMessageBoxImage.Error);
                    return false;
                }
            }

            // Reached when every entity passed the checks. For example, an empty list or a
            // non-shared partition returns true without showing any message.
            return true;
        }

        public bool CanDeleteSelectedEntities()
        {
            // Short-circuits, so the deleter is not created while there is no proxy or no
            // logged-on user. Cast<EntityItem> requires every selected item to be an EntityItem
            // and throws otherwise.
            return Proxy != null && Proxy.Login.IsLoggedOn && Deleter.CanDeleteEntities(SelectedItems.Cast<EntityItem>().ToList(), IsShowPartitionsEnabled);
        }

        /// <summary>
        /// Validate the fields of every entities and commit the changes to the database.
        /// </summary>
        public void Commit()
        {
            // Copied to a local so the exception handlers work with the same tab page even if
            // CurrentTabPage changes during the commit.
            IConfigurationTabPage currentTabPage = CurrentTabPage;
            if (currentTabPage != null)
            {
                try
                {
                    // Commit failures are reported to the user rather than thrown to the command
                    // that called Commit.
                    currentTabPage.CommitConfiguration();
                }
                catch (DirectoryProxyException e)
                {
                    // Directory proxy errors go to the shared helper with the tab page; any other
                    // exception is shown as a plain error message.
                    EntityConfigurationHelper.HandleProxyException(e, currentTabPage);
                }
                catch (Exception e)
                {
                    EmoMessageBox.Show(e.Message, string.Empty, Common.GetString(25), EmoMessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Returns true if there is a navigation item with the custom item.
        /// </summary>
        /// <returns>true if there is a navigation item with the custom item.</returns>
        public bool ContainsCustomItem(TaskCustomItem customItem)
        {
            // Searches only the sub-items of every navigation item, not the top-level items
            // themselves. Each child's Content is cast to TaskCustomItem and compared with the
            // argument.
            foreach (ConfigToolNavigationBarItem parent in NavigationBarItems)
            {
                if (parent.SubItems != null)
                {
                    foreach (NavigationBarItem child in parent.SubItems)
                    {
                        if ((TaskCustomItem)child.Content == customItem)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the selected entities.
        /// </summary>
        /// <returns>true if 1 (or more) entities has been set to be deleted.</returns>
        public bool DeleteSelectedEntities()
        {
            // Confirm user entity modifications
            if (SelectedItems == null || EndModifications() != true)
                return false;

            // The list is copied before deleting, so later changes to SelectedItems do not affect
            // the items being deleted.
            List<EntityItem> itemsToDelete = SelectedItems.Cast<EntityItem>().ToList();
            // Whether entities in partitions are handled is decided by the current partition
            // display state.
            return Deleter.DeleteEntities(itemsToDelete, IsShowPartitionsEnabled);
        }

        /// <summary>
        /// Display the specified custom item.
        /// </summary>
        public void DisplayCustomItem(TaskCustomItem customItem)
        {
            // Cleared first so CustomItem stays null when no navigation item contains the
            // requested custom item.
            CustomItem = null;
            foreach (ConfigToolNavigationBarItem parent in NavigationBarItems)
            {
                if (parent.SubItems != null)
                {
                    foreach (NavigationBarItem child in parent.SubItems)
                    {
                        if ((TaskCustomItem)child.Content == customItem)
                        {
                            // NavigationBarItem is set before CustomItem because
                            // OnNavigationBarItemChanged clears CustomItem; setting them in the
                            // other order would erase the child just chosen.
                            NavigationBarItem = parent;
                            CustomItem = child;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Displays the specified entity configuration
        /// </summary>
        /// <param name="entity">The entity to show.</param>
        public virtual void DisplayEntity(Guid entity)
        {
            //The upadte will trigger the SelectedEntitiesChanged event that set SelectedItems which update the displayed entity -> loop.
            if (m_isUpadatingDisplayedEntity)
            {
                return;
            }
            // Set before any work so that the SelectedEntitiesChanged, SetSelectedItems,
            // DisplayEntity loop described above ends at the guard on its second pass.
            m_isUpadatingDisplayedEntity = true;

            try
            {
                // A partition can only be shown by a view that supports partitions, so the view is
                // switched before the entity is assigned.
                IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(entity);
                if (partition != null)
                {
                    SwitchToPartitionView();
                }

                // Triggers OnDisplayedEntityChanged, which may change the navigation item and the
                // preview.
                DisplayedEntity = entity;
            }
            finally
            {
                // Reset in finally so that an exception from the proxy or a callback does not
                // leave every later DisplayEntity call ignored.
                m_isUpadatingDisplayedEntity = false;
            }
        }

        /// <summary>
        /// Saves any unsaved changes, and by the same token, informs that entity modifications are done.
        /// </summary>
        /// <returns>Return true if the task can be released or the selected item changed, false otherwise.</returns>
        public virtual bool? EndModifications()
        {
            // Returns true when there is nothing to resolve: no tab page, no changes, no entity,
            // or a deleted entity. In those cases the user is not asked anything.
            IConfigurationTabPage currentTabPage = CurrentTabPage;
            if (currentTabPage != null && currentTabPage.HasConfigurationChanged)
            {
                IBOEntity entity = currentTabPage.Entity;
                if (entity != null && !entity.Deleted)
                {
                    String name = currentTabPage.Entity == null ? String.Empty : currentTabPage.Entity.Name;
                    String message = String.Format(Common.GetString(200), name);
                    // Three-button prompt whose default answer is Yes; the outcome is chosen by
                    // the switch below.
                    EmoMessageBoxResult result = EmoMessageBox.Show(message, string.Empty, Common.GetString(17), Common.GetString(18), Common.GetString(3380), EmoMessageBoxImage.Question, EmoMessageBoxInput.Yes);

                    // If caller was canceled.
                    if (currentTabPage == null || !Proxy.Login.IsLoggedOn)
                    {
                        return false;
                    }

                    switch (result.Input)
                    {
                        // Yes
                        case EmoMessageBoxInput.Yes:
                            try
                            {
                                // Returns the tab page's own commit result, so a commit that does
                                // not succeed can still block the navigation or close.
                                return currentTabPage.CommitConfiguration(true);
                            }
                            catch (DirectoryProxyException exception)
                            {
                                EntityConfigurationHelper.HandleProxyException(exception, currentTabPage);
                            }
                            catch (Exception ex)
                            {
                                EmoMessageBox.Show(ex.Message, string.Empty, Common.GetString(25), EmoMessageBoxImage.Error);
                            }
                            // Any commit exception has already been shown to the user here; the
                            // caller receives false and stays on the page.
                            return false;
                        // No
                        case EmoMessageBoxInput.No:
                            // Keeps the changes unsaved, puts focus back on the tab page and
                            // returns false, so the caller does not go ahead.
                            currentTabPage.BringToFocus();
                            return false;
                        // Cancel
                        case EmoMessageBoxInput.Cancel:
                        default:
                            // Cancel, and any answer not listed, rolls back the tab page and
                            // passes on its result.
                            return currentTabPage.RollbackConfiguration();
                    }
                }
            }

            // Reaching here means no prompt was needed, so the caller may continue.
            return true;
        }

        /// <summary>
        /// Returns the <see cref="ConfigToolNavigationBarItem"/> representing the specified entity type, or null if none is found.
        /// </summary>
        /// <param name="entityType">The type of entity for which to retrieve the nav item.</param>
        /// <returns>The navigation bar item for the specified entity type.</returns>
        public ConfigToolNavigationBarItem GetNavigationBarItem(EntityType entityType)
        {
            // Check the current item.
            if (NavigationBarItem != null)
            {
                // The current item is preferred: when several items list the same entity type, the
                // one already selected is returned, so displaying an entity does not leave the
                // current item needlessly.
                if (NavigationBarItem.EntityTypes.Contains(entityType) || entityType == EntityType.Partition && NavigationBarItem.SupportsPartitions)
                {
                    return NavigationBarItem;
                }
            }

            // Then check all the items.
            foreach (ConfigToolNavigationBarItem item in m_navigationItems)
            {
                // Otherwise the first matching item in list order wins. Partitions match any item
                // that supports partitions.
                if (item.EntityTypes.Contains(entityType) || entityType == EntityType.Partition && item.SupportsPartitions)
                {
                    return item;
                }
            }

            // Not found
            return null;
        }

        /// <summary>
        /// Returns the <see cref="ConfigToolNavigationBarItem"/> representing the specified sub task, or null if none is found.
        /// </summary>
        /// <param name="subTask">The sub-task for which to retrieve the nav item.</param>
        /// <returns>The navigation bar item for the specified entity type.</returns>
        public ConfigToolNavigationBarItem GetNavigationBarItem(SubTask subTask)
        {
            ConfigToolNavigationBarItem result = null;
            foreach (ConfigToolNavigationBarItem item in m_navigationItems)
            {
                // The type test skips items whose sub-task is an EntityType, so comparing with a
                // SubTask never attempts an invalid unboxing.
                if (item.SubTask is SubTask && (SubTask)item.SubTask == subTask)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        public override void Initialize()
        {
            // Order matters: the proxy is subscribed before the navigation items are built, and
            // building them selects an item, which refreshes the browser.
            base.Initialize();
            SubscribeProxy();
            BuildNavigationBarItems();
        }

        /// <summary>
        /// Returns true if the specified entity is supported by this config page.
        /// </summary>
        /// <param name="entityGuid">Guid of the entity to test.</param>
        /// <returns>True if supported, false otherwise.</returns>
        public bool IsEntitySupported(Guid entityGuid)
        {
            // An unknown Guid gives a null entity, which the overload below reports as not
            // supported.
            return IsEntitySupported(Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid));
        }

        public bool IsEntitySupported(IBOEntity entity)
        {
            if (entity != null)
            {
                // Partition support.
                if (entity.Type == EntityType.Partition && SupportsPartitions)
                {
                    return true;
                }

                // Check role browser
                if (entity.Type == EntityType.Role)
                {
                    // Roles are decided only by their master role type; the attribute's entity
                    // types are not consulted for them.
                    if (SupportedRoleTypes.Contains(entity.Owners.MasterRoleType))
                        return true;
                    else
                        return false;
                }

                ConfigurationPageAttribute atributeSet = GetConfigurationPageAttribute();
                if (atributeSet != null)
                {
                    // Then check the configuration page attribute.
                    return atributeSet.Supports(entity);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the specified entity type is supported by this config page.
        /// </summary>
        /// <param name="entityType">Entity type to test.</param>
        /// <returns>True if supported, false otherwise.</returns>
        public bool IsEntityTypeSupported(EntityType entityType)
        {
            // The && binds tighter than ||, so a partition counts as supported when the page
            // supports partitions, even if the attribute does not list the partition type.
            return SupportedEntityTypes.Contains(entityType) || entityType == EntityType.Partition && SupportsPartitions;
        }

        /// <summary>
        /// Returns true if the specified role is supported by this config page.
        /// </summary>
        /// <param name="roleType">Role type to test.</param>
        /// <returns>True if supported, false otherwise.</returns>
        public bool IsRoleTypeSupported(Guid roleType)
        {
            // The Guid is mapped to an ExternalSystemType first, because the attribute lists role
            // types in that form.
            ExternalSystemType externalSystem = Define.RoleGuids.GetExternalSystemType(roleType);
            return SupportedRoleTypes.Contains(externalSystem);
        }

        /// <summary>
        /// Refreshes the browser and clears the current selection.
        /// </summary>
        public void RefreshBrowser()
        {
            // Asks for an asynchronous refresh that clears both the selection and the filter.
            RefreshBrowser(true, true, true);
        }

        public void RefreshBrowser(bool async, bool clearSelection, bool clearFilter)
        {
            // Only raises RefreshRequired; the subscribers are the ones that actually refresh the
            // browser.
            OnRefreshRequired(new RefreshRequiredEventArgs(async, clearSelection, clearFilter));
        }

        /// <summary>
        /// Reverts any unsaved changes and reloads the currently displayed entity.
        /// </summary>
        public void ReloadEntity()
        {
            // Raises LoadConfiguration for the current DisplayedEntity; without a subscriber this
            // does nothing.
            LoadConfig(DisplayedEntity);
        }

        /// <summary>
        /// Called to rename selected entity
        /// </summary>
        public void RenameSelectedEntity()
        {
            // Only raises RenameSelectedEntityRequested; the rename itself is left to subscribers.
            if (RenameSelectedEntityRequested != null)
            {
                RenameSelectedEntityRequested(this, new EventArgs());
            }
        }

        /// <summary>
        /// Reverts ALL the entities to their previous state.
        /// </summary>
        public void Rollback()
        {
            // As in Commit, a local copy keeps the error handling tied to one tab page, and
            // failures are shown instead of thrown.
            IConfigurationTabPage currentTabPage = CurrentTabPage;
            if (currentTabPage != null)
            {
                try
                {
                    currentTabPage.RollbackConfiguration();
                }
                catch (Exception e)
                {
                    EmoMessageBox.Show(e.Message, string.Empty, Common.GetString(25), EmoMessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Select the first custom item for the specified entity type
        /// </summary>
        /// <param name="entityType">Type of the entity</param>
        public void SelectSubTask(EntityType entityType)
        {
            // Does nothing when no navigation item handles the entity type.
            ConfigToolNavigationBarItem itemToSelect = GetNavigationBarItem(entityType);
            if (itemToSelect != null)
            {
                InternallySelectNavigationBarItem(itemToSelect);
            }
        }

        /// <summary>
        /// Select the first custom item for the specified entity type
        /// </summary>
        /// <param name="subTaskExtension">The sub task</param>
        public void SelectSubTask(ISubTaskExtension subTaskExtension)
        {
            // Dispatches on the runtime type of Tag; a Tag that is neither a SubTask nor an
            // EntityType is ignored.
            if (subTaskExtension.Tag is SubTask)
            {
                SelectSubTask((SubTask)subTaskExtension.Tag);
                return;
            }

            if (subTaskExtension.Tag is EntityType)
            {
                SelectSubTask((EntityType)subTaskExtension.Tag);
            }
        }

        /// <summary>
        /// Select the first custom item for the specified entity type
        /// </summary>
        /// <param name="subTask">The sub task</param>
        public void SelectSubTask(SubTask subTask)
        {
            // Does nothing when no navigation item carries this sub-task.
            ConfigToolNavigationBarItem itemToSelect = GetNavigationBarItem(subTask);
            if (itemToSelect != null)
            {
                InternallySelectNavigationBarItem(itemToSelect);
            }
        }

        /// <summary>
        /// Update the active view, type based on <see cref="IsShowPartitionsEnabled"/> property. This method must be called when <see cref="DefaultViewType"/> or <see cref="PartitionViewType"/> changes.
        /// </summary>
        public void UpdateActiveView()
        {
            // Example: with partitions shown, ActiveViewType becomes PartitionViewType, which may
            // be null and so leave no active view type.
            ActiveViewType = IsShowPartitionsEnabled ? PartitionViewType : DefaultViewType;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Adds the command handlers.
        /// </summary>
        protected override void AddCommandHandlers()
        {
            //Commit
            AddCommandHandler(
                WorkspaceCommands.Commit, OnCommitCommandEvaluated, OnCommitCommandExecuted);

            //Rollback
            AddCommandHandler(
                WorkspaceCommands.Rollback, OnRollbackCommandEvaluated, OnRollbackCommandExecuted);

            //Preview
            AddCommandHandler(
                WorkspaceCommands.ShowVideoPreview, ShowVideoPreviewCommandEvaluated, ShowVideoPreviewCommandExecuted);
        }

        /// <summary>
        /// Adds the specified <see cref="ConfigToolNavigationBarItem"/>.
        /// </summary>
        /// <param name="item">The item.</param>
        protected void AddNavigationBarItem(ConfigToolNavigationBarItem item)
        {
            // Administrators always get the item. For other users the item is filtered only when
            // its SubTask is an enum value.
            bool available = true;
            if (Proxy.IsAdministrator == false)
            {
                Enum enumItem = item.SubTask as Enum;
                if (enumItem != null)
                {
                    // Admin-only and feature-availability attributes on the enum field can hide
                    // the item.
                    available = IsCustomItemAvailable(enumItem);

                    //Make sure we don't show navigation bar item if the user doesn't have the reconfigure privilege. 
                    if (available && item.EntityTypes.Count > 0 && !item.EntityTypes.Any(entityType => Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.None, entityType)))
                    {
                        // Reached when the item lists entity types and the user is not granted the
                        // required access level on any of them; one permitted type is enough to
                        // keep the item.
                        available = false;
                    }
                }
            }

            if (available)
            {
                // A hidden item is simply not added; callers such as BuildNavigationBarItems check
                // m_navigationItems afterwards to find out.
                m_navigationItems.Add(item);
            }
        }

        /// <summary>
        /// Adds the specified entity to the <see cref="ConfigToolNavigationBarItem"/>.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>The new <see cref="ConfigToolNavigationBarItem"/>.</returns>
        protected ConfigToolNavigationBarItem AddNavigationBarItem(EntityType entityType)
        {
            // The item is returned even when filtering kept it out of the list, so callers must
            // not assume it is shown.
            ConfigToolNavigationBarItem item = new ConfigToolNavigationBarItem(entityType);
            AddNavigationBarItem(item);
            return item;
        }

        private void ClosePreviewControl()
        {
            // Does nothing when there is no preview control, so it can be called freely.
            if (PreviewControl != null)
            {
                // Unsubscribing before Dispose means a Closed event raised while disposing does
                // not call back into this method.
                PreviewControl.Closed -= OnPreviewControlClosed;
                PreviewControl.Dispose();
                PreviewControl = null;
                // Leaving preview mode here means a later camera selection will not reopen a
                // preview until one is requested again.
                m_isInPreviewVideoMode = false;
            }
        }

        /// <summary>
        /// Adds the specified sub task to the <see cref="ConfigToolNavigationBarItem"/>.
        /// </summary>
        /// <param name="configPageAttribute">Task attribute containing info on the sub tasks.</param>
        /// <param name="subTask">The sub-task.</param>
        /// <returns>The new <see cref="ConfigToolNavigationBarItem"/>.</returns>
        protected ConfigToolNavigationBarItem AddNavigationBarItem(ConfigurationPageAttribute configPageAttribute, SubTask subTask)
        {
            // Tries three sources in order: a single SubTaskEntitiesAttribute on the sub-task,
            // then a single SubTaskCustomItemAttribute, then the page attribute's own entity and
            // role types.
            ConfigToolNavigationBarItem item = null;
            SubTaskEntitiesAttribute[] entitiesAttributes = subTask.GetFieldAttributes<SubTaskEntitiesAttribute>();

            // Exactly one attribute is required; none, or several, fall through to the custom-item
            // check.
            if (entitiesAttributes.Length == 1)
            {
                SubTaskEntitiesAttribute entitiesAttribute = entitiesAttributes[0];

                if (entitiesAttribute != null)
                {
                    // A role attribute gives a role-based item with the role browser views; any
                    // other entities attribute uses the view types returned by the overridable
                    // GetDefaultViewType and GetPartitionViewType.
                    SubTaskRoleAttribute roleEntitityAttribute = entitiesAttribute as SubTaskRoleAttribute;
                    if (roleEntitityAttribute != null)
                    {
                        List<Guid> roleTypes = new List<Guid>();
                        foreach (ExternalSystemType externalSystemType in roleEntitityAttribute.RoleTypes)
                        {
                            roleTypes.Add(Define.RoleGuids.GetRoleType(externalSystemType));
                        }
                        // Roles from the task role categories are merged in without duplicates.
                        // For example, declared roles {A} plus a category giving {A, B} produce
                        // {A, B}.
                        foreach (string category in TaskRoleCategories)
                        {
                            foreach (Guid role in RoleManagement.RolesProvider.GetRolesForTaskCategory(category))
                            {
                                if (!roleTypes.Contains(role))
                                {
                                    roleTypes.Add(role);
                                }
                            }
                        }

                        item = new ConfigToolNavigationBarItem(new EntityTypeCollection(entitiesAttribute.EntityTypes), roleTypes, typeof(EntityBrowserRoleView), typeof(EntityBrowserRolePartitionView), subTask);
                    }
                    else
                    {
                        item = new ConfigToolNavigationBarItem(entitiesAttribute.EntityTypes, GetDefaultViewType(subTask), GetPartitionViewType(subTask), subTask);
                    }
                }
            }

            if (item == null)
            {
                // Reached only when no entities item was built. Each custom item must pass the
                // admin-only, feature and privilege checks in turn before it is kept.
                SubTaskCustomItemAttribute[] customItemAttributes = subTask.GetFieldAttributes<SubTaskCustomItemAttribute>();

                if (customItemAttributes.Length == 1)
                {
                    IList<NavigationBarItem> customItems = new List<NavigationBarItem>();

                    SubTaskCustomItemAttribute customItemAttribute = customItemAttributes[0];

                    if (customItemAttribute != null)
                    {

                        foreach (TaskCustomItem customItem in customItemAttribute.CustomItems)
                        {

                            bool isAvailable = true;

                            // The null-conditional call guards against a null attribute array; any
                            // admin-only attribute makes the item available to administrators
                            // only.
                            AccessReservedToAdminAttribute adminAttribute = customItem.GetFieldAttributes<AccessReservedToAdminAttribute>()?.FirstOrDefault();

                            if (adminAttribute != null)
                            {
                                isAvailable = Proxy.IsAdministrator;
                            }

                            if (isAvailable)
                            {
                                // Every feature attribute must report its features as available;
                                // the first one that does not hides the item.
                                var featureAttributes = customItem.GetFieldAttributes<FeatureAvailabilityAttribute>();
                                foreach (FeatureAvailabilityAttribute featureAttribute in featureAttributes)
                                {
                                    if (!FeatureAvailabilityManager.Instance.IsAvailable(featureAttribute.Features))
                                    {
                                        isAvailable = false;
                                        break;
                                    }
                                }
                            }

                            if (isAvailable)
                            {
                                // The privilege check runs last and only for items that are still
                                // available.
                                isAvailable &= customItem.CheckEnumFieldPrivilege(Proxy);
                            }

                            if (isAvailable)
                            {
                                customItems.Add(new ConfigToolNavigationBarItem(customItem));
                            }
                        }

                        // The parent item is created even when every custom item was filtered out,
                        // which leaves it with an empty sub-item list.
                        item = new ConfigToolNavigationBarItem(subTask, customItems);
                    }
                }
            }

            // Fallback when the sub-task declares neither entities nor custom items: the page's
            // supported entity and role types are used, with the task category roles merged in
            // without duplicates.
            if (item == null)
            {
                List<Guid> roleTypes = new List<Guid>();
                foreach (ExternalSystemType externalSystemType in configPageAttribute.SupportedRoleTypes)
                {
                    roleTypes.Add(Define.RoleGuids.GetRoleType(externalSystemType));
                }
                foreach (string category in TaskRoleCategories)
                {
                    foreach (Guid role in RoleManagement.RolesProvider.GetRolesForTaskCategory(category))
                    {
                        if (!roleTypes.Contains(role))
                        {
                            roleTypes.Add(role);
                        }
                    }
                }

                item = new ConfigToolNavigationBarItem(configPageAttribute.SupportedEntityTypes, roleTypes, typeof(EntityBrowserRoleView), typeof(EntityBrowserRolePartitionView), subTask);
            }

            // Goes through the filtering overload, which may leave the item out of the list even
            // though it is returned.
            AddNavigationBarItem(item);

            return item;
        }

        protected override void ApplyDefaultResources()
        {
            base.ApplyDefaultResources();

            // Captured after the base applies its resources so the default name is the one
            // OnNameCoerceValue keeps from then on.
            m_defaultName = Name;
        }

        protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            base.ApplySerializationData(data);

            ConfigurationPageSerializationData configData = data as ConfigurationPageSerializationData;
            if (configData != null)
            {
                // Only stored here; BuildNavigationBarItems selects it, so this must run before
                // Initialize for the restored sub-task to be used.
                m_taskToSelect = configData.SelectedSubTask;
            }
        }

        /// <summary>
        /// Builds the sub tasks.
        /// </summary>
        protected virtual void BuildNavigationBarItems()
        {
            // Re/build the navigation item list from enum attributes.
            object[] attributes = GetType().GetCustomAttributes(typeof(ConfigurationPageAttribute), true);

            // Exactly one ConfigurationPageAttribute is required; with none or several, no items
            // are built from attributes.
            if (attributes.Length == 1)
            {
                // Extract the configuration page attribute.
                ConfigurationPageAttribute configPageAttribute = attributes[0] as ConfigurationPageAttribute;

                if (configPageAttribute != null)
                {
                    //Copy custom role categories
                    if (configPageAttribute.TaskRoleCategories != null)
                    {
                        // Appended to the existing categories, which AddNavigationBarItem reads
                        // when merging roles into role-based items.
                        TaskRoleCategories.AddRange(configPageAttribute.TaskRoleCategories);
                    }

                    // Build navigation list.
                    IList<object> subTasks = configPageAttribute.GetAvailableSubTasks(Proxy);
                    // Items are added in the order the attribute returns the sub-tasks the proxy
                    // makes available, which is also the order in which the first item is chosen.
                    foreach (object subTask in subTasks)
                    {
                        if (subTask is EntityType)
                        {
                            // Configure entity browser according to the entity contained in the sub task.
                            EntityType entityType = (EntityType)subTask;
                            if (entityType == EntityType.Role)
                            {
                                // The Role entity type gets a dedicated item listing every known
                                // role, with the virtual browser view and the partition members
                                // view.
                                var item = new ConfigToolNavigationBarItem(new List<EntityType>() { EntityType.Role }, RoleManagement.RolesProvider.Roles, typeof(EntityBrowserVirtualView), typeof(EntityBrowserPartitionMembersView), EntityType.Role);
                                AddNavigationBarItem(item);
                            }
                            else
                            {
                                AddNavigationBarItem(entityType);
                            }
                        }
                        else if (subTask is SubTask)
                        {
                            // Build an entity browser according to the entity types declared in the sub task.
                            SubTask task = (SubTask)subTask;
                            ConfigToolNavigationBarItem navItem = AddNavigationBarItem(configPageAttribute, task);
                            // Each SubTask item that survived filtering becomes the selected item
                            // as it is added, so the last one added stays selected unless the
                            // selection below replaces it.
                            if (m_navigationItems.Contains(navItem))
                            {
                                NavigationBarItem = navItem;
                            }
                        }
                    }
                }
            }

            // With no items there is nothing to select, and any restored sub-task stays pending.
            if (NavigationBarItems.Count > 0)
            {
                // A restored sub-task that no item matches leaves the current selection unchanged;
                // it is cleared either way so it is applied only once.
                if (m_taskToSelect != null)
                {
                    // We get here if we are recreating the page from the serialized data.
                    if (m_taskToSelect is EntityType)
                    {
                        SelectSubTask((EntityType)m_taskToSelect);
                    }
                    else if (m_taskToSelect is SubTask)
                    {
                        SelectSubTask((SubTask)m_taskToSelect);
                    }
                    m_taskToSelect = null;
                }
                else
                {
                    // Without restored data, the first item in the list is selected.
                    NavigationBarItem = NavigationBarItems[0];
                }
            }
        }

        /// <summary>
        /// Creates the navigation bar item.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="image">The image.</param>
        /// <param name="text">The text.</param>
        /// <returns>The new navigation bar item.</returns>
        protected NavigationBarItem CreateNavigationBarItem(object content, ImageSource image, string text)
        {
            // A plain NavigationBarItem, not a ConfigToolNavigationBarItem, so it carries no
            // entity types or view types.
            NavigationBarItem item = new NavigationBarItem();
            item.Content = content;
            item.Header = text;
            item.Image = image;
            return item;
        }

        /// <summary>
        /// Creates the view that represents the current object.
        /// </summary>
        /// <returns>The <see cref="ConfigurationPageView"/> view.</returns>
        protected override UIElement CreateView()
        {
            // The view is built once; later calls return the same instance even if ShowTopPane
            // would now give a different answer.
            if (m_view != null)
            {
                return m_view;
            }

            // The compact feature flag chooses the simpler view; each view is initialized with the
            // workspace and this page before being returned.
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                m_view = new SimpleConfigurationPageView();
                ((SimpleConfigurationPageView)m_view).Initialize(Workspace, this);
                ((SimpleConfigurationPageView)m_view).ShowTopPane = ShowTopPane;
            }
            else
            {
                m_view = new ConfigurationPageView();
                ((ConfigurationPageView)m_view).Initialize(Workspace, this);
                ((ConfigurationPageView)m_view).ShowTopPane = ShowTopPane;
            }

            return m_view;
        }

        /// <summary>
        /// Releases the proxy subscriptions, the preview control, the view and the entity deleter.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Proxy events are removed first so a log-off arriving during disposal does not
                // call into a half-released page.
                UnsubscribeProxy();
                ClosePreviewControl();

                if (m_view != null)
                {
                    // The same feature flag that chose the view in CreateView decides which
                    // Dispose overload to call.
                    if (FeatureAvailabilityManager.IsSecurityCenterCompact)
                    {
                        ((SimpleConfigurationPageView)m_view).Dispose(true);
                    }
                    else if (m_view is ConfigurationPageView)
                    {
                        ((ConfigurationPageView)m_view).Dispose(true);
                    }

                    // Cleared so a later CreateView builds a new view instead of returning a
                    // disposed one.
                    m_view = null;
                }

                if (m_entityDeleter != null)
                {
                    // Handlers are detached before disposing so no DeleteCompleted or update
                    // failure from the old deleter reaches this page.
                    m_entityDeleter.DeleteCompleted -= OnDeleteCompleted;
                    m_entityDeleter.ProxyEntityUpdateFailed -= OnDeleterUpdateFailed;
                    m_entityDeleter.Dispose();
                    m_entityDeleter = null;
                }
            }

            // Called whether or not disposing is true, after this class has released its own
            // resources.
            base.Dispose(disposing);
        }

        protected override void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            base.FillSerializationData(data);

            ConfigurationPageSerializationData configData = data as ConfigurationPageSerializationData;
            if (configData != null && NavigationBarItem != null)
            {
                // Only the sub-task of the selected navigation item is saved; nothing is written
                // when no item is selected. The KnownType attributes on the data class let this
                // object hold either an EntityType or a SubTask.
                configData.SelectedSubTask = NavigationBarItem.SubTask;
            }
        }

        /// <summary>
        /// Gets the image of the entity type
        /// </summary>
        /// <param name="type">EntityType</param>
        /// <returns>Image</returns>
        protected BitmapImage GetEntityTypeImage(EntityType type)
        {
            EnumerationAttribute attr = type.GetEnumerationAttribute();
            // Returns null when the entity type has no enumeration attribute.
            if (attr == null) return null;

            // The as cast also gives null when the image source is not a BitmapImage.
            return ImageProvider.GetImageSource(attr.LargeImage) as BitmapImage;
        }

        protected string GetEntityTypeText(EntityType type)
        {
            // Looks up the entity definition and returns its localized upper-case plural name.
            return Common.GetString(Define.GlobalTypes.GetEntityDefinition(type).PluralNameUpperCaseResourceID);
        }

        /// <summary>
        /// Returns the default view type.
        /// </summary>
        /// <returns>The type of default view.</returns>
        protected virtual Type GetDefaultViewType(SubTask subTask)
        {
            // Derived pages override this to give a view type per sub-task; null means no view
            // type is set for it.
            return null;
        }

        /// <summary>
        /// Returns the partition view type.
        /// </summary>
        /// <returns>The type of partition view.</returns>
        protected virtual Type GetPartitionViewType(SubTask subTask)
        {
            // Same as GetDefaultViewType, for the partition view; null leaves SupportsPartitions
            // to depend on the default view type.
            return null;
        }

        /// <summary>
        /// Called when the view is closing.
        /// </summary>
        /// <returns>True if cancel the closing.</returns>
        protected override bool OnClosing()
        {
            bool? result = EndModifications();

            // Only an explicit false cancels the close; true, or null from an override of
            // EndModifications, lets the page close.
            return result == false;
        }

        /// <summary>
        /// When overriden, use it to coerce the name value. Called by PageLayoutBase.NameProperty coerce value callback.
        /// </summary>
        /// <param name="proposedName">The proposed name.</param>
        /// <returns>The new name.</returns>
        protected override string OnNameCoerceValue(string proposedName)
        {
            // Once a default name has been captured, every proposed name is replaced by it, which
            // keeps the page name fixed.
            if (!string.IsNullOrEmpty(m_defaultName))
            {
                return m_defaultName;
            }

            return proposedName;
        }

        /// <summary>
        /// Removes the specified item from the <see cref="NavigationBarItems"/> collection.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>True if succeed.</returns>
        protected bool RemoveNavigationBarItem(ConfigToolNavigationBarItem item)
        {
            // Returns false when the item was not in the list.
            return m_navigationItems.Remove(item);
        }

        /// <summary>
        /// Removes the specified entity from the <see cref="NavigationBarItems"/> collection.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>True if succeed.</returns>
        protected bool RemoveNavigationBarItem(EntityType entityType)
        {
            // Removes only the first item that lists the entity type; other items with the same
            // type stay.
            ConfigToolNavigationBarItem itemToRemove = null;

            foreach (ConfigToolNavigationBarItem item in m_navigationItems)
            {
                foreach (EntityType type in item.EntityTypes)
                {
                    if (type == entityType)
                    {
                        itemToRemove = item;
                        break;
                    }
                }

                if (itemToRemove != null)
                {
                    break;
                }
            }

            // False when no item lists the type, or when the removal itself fails.
            return itemToRemove != null && m_navigationItems.Remove(itemToRemove);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Catches video preview command execution.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="Lantedor.Workspace.Commands.ExecuteCommandEventArgs"/> instance containing the event data.</param>
        private void ShowVideoPreviewCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Only cameras can be previewed; for other entities the command is left unhandled.
            IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(DisplayedEntity);
            if (camera != null)
            {
                // Preview mode is recorded even if no video service or control is available
                // afterwards.
                m_isInPreviewVideoMode = true;

                IVideoService videoService = Workspace.Services.Get<IVideoService>();

                if (videoService != null)
                {
                    IEntityPreviewControl control = videoService.GetPreviewControl();
                    if (control != null)
                    {
                        // The new control is initialized, subscribed and told to preview before
                        // the old one is closed, so a failure here leaves the previous preview in
                        // place.
                        control.Initialize(Workspace);
                        control.Closed += OnPreviewControlClosed;
                        control.Preview(DisplayedEntity);

                        // Closes the previous preview control, if any. It also resets preview
                        // mode, which is why the flag is set again just after.
                        ClosePreviewControl();
                        m_isInPreviewVideoMode = true;

                        // Stored on the view through PreviewControl; with a view that does not
                        // support previews the control is not kept.
                        PreviewControl = control;

                        args.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Catches single camera preview command evaluation.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="Lantedor.Workspace.Commands.EvaluateCommandEventArgs"/> instance containing the event data.</param>
        private void ShowVideoPreviewCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Leaves args untouched unless the displayed entity is a camera, so other handlers may
            // still decide.
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(DisplayedEntity);
            if (camera != null)
            {
                // Preview must be switched on by the ShowCameraPreview value in the Diagnostic
                // options; a missing Diagnostic entry counts as off.
                bool videoPreviewEnabled = Workspace.Options["Diagnostic"] != null &&
                    (bool)((Lantedor.Workspace.Options.IDependencyPropertyContainer)Workspace.Options["Diagnostic"])["ShowCameraPreview"];
                bool hasPrivilege = Workspace.Privileges.HasPrivilege(DisplayedEntity, Priviledge.AllowVideo);

                // The non-short-circuit & still needs both values true. Only then is the command
                // enabled and marked handled.
                if (videoPreviewEnabled & hasPrivilege)
                {
                    args.CanExecute = true;
                    args.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shows the preview video.
        /// </summary>
        private void ShowPreviewVideo()
        {
            // Needs the video privilege on the displayed entity, and DisplayedEntity must be a
            // camera.
            if (Workspace.Privileges.HasPrivilege(DisplayedEntity, Priviledge.AllowVideo))
            {
                IBOCamera camera = null;

                if (DisplayedEntity != Guid.Empty)
                {
                    camera = Proxy.EntityManager.GetEntity<IBOCamera>(DisplayedEntity);
                }

                if (camera != null)
                {
                    m_isInPreviewVideoMode = true;

                    // Unlike the command handler, this never replaces an existing preview;
                    // OnDisplayedEntityChanged already points an existing control at the new
                    // entity.
                    if (PreviewControl == null)
                    {
                        IVideoService videoService = Workspace.Services.Get<IVideoService>();
                        if (videoService != null)
                        {
                            IEntityPreviewControl control = videoService.GetPreviewControl();
                            if (control != null)
                            {
                                control.Initialize(Workspace);
                                control.Closed += OnPreviewControlClosed;
                                control.Preview(DisplayedEntity);

                                PreviewControl = control;
                            }
                        }
                    }
                }
            }
        }

        private static object OnPropertyNavigationBarItemCoerceValue(DependencyObject d, object baseValue)
        {
            ConfigurationPage page = d as ConfigurationPage;

            // Only ConfigurationPage instances with a ConfigToolNavigationBarItem value go through
            // EndModifications; a null value passes through unchanged.
            if (page != null && baseValue is ConfigToolNavigationBarItem)
            {
                return page.OnNavigationBarItemCoerceValue((ConfigToolNavigationBarItem)baseValue);
            }

            return baseValue;
        }

        private Lantedor.Synergis.Common.Interfaces.Pages.ConfigurationPageAttribute GetConfigurationPageAttribute()
        {
            object[] attributes = GetType().GetCustomAttributes(typeof(Lantedor.Synergis.Common.Interfaces.Pages.ConfigurationPageAttribute), true);

            // Returns null when the type carries no ConfigurationPageAttribute or more than one.
            if (attributes.Length == 1)
            {
                return attributes[0] as Lantedor.Synergis.Common.Interfaces.Pages.ConfigurationPageAttribute;
            }

            return null;
        }

        private void InternallySelectNavigationBarItem(ConfigToolNavigationBarItem item)
        {
            try
            {
                // The flag tells OnDisplayedEntityChanged and SetSelectedItems that the item is
                // changing, so they do not react to the resulting browser refresh by choosing an
                // item or entity again.
                m_isSelectingNavigationBarItem = true;
                NavigationBarItem = item;
            }
            finally
            {
                // Reset in finally so an exception during the change does not leave selection
                // handling switched off.
                m_isSelectingNavigationBarItem = false;
            }
        }

        private bool IsCustomItemAvailable(Enum e)
        {
            bool isAvailable = true;

            // Administrators skip the admin-only check but still go through the feature check
            // below.
            if (!Proxy.IsAdministrator)
            {
                var adminAttributes = e.GetFieldAttributes<AccessReservedToAdminAttribute>();

                if (adminAttributes.Length != 0)
                {
                    AccessReservedToAdminAttribute adminAttribute = adminAttributes[0];

                    if (adminAttribute != null)
                    {
                        // Any admin-only attribute on the enum field hides the item from
                        // non-administrators.
                        isAvailable = false;
                    }
                }
            }

            if (isAvailable)
            {
                // Every feature attribute must pass; the first one whose features are unavailable
                // hides the item.
                var featureAttributes = e.GetFieldAttributes<FeatureAvailabilityAttribute>();
                foreach (FeatureAvailabilityAttribute featureAttribute in featureAttributes)
                {
                    if (!FeatureAvailabilityManager.Instance.IsAvailable(featureAttribute.Features))
                    {
                        isAvailable = false;
                        break;
                    }
                }
            }

            return isAvailable;
        }

        private void LoadConfig(Guid entity)
        {
            // Without subscribers the configuration is not reloaded.
            if (LoadConfiguration != null)
                LoadConfiguration(this, new LoadConfigurationEventArgs(entity));
        }

        private ConfigToolNavigationBarItem OnNavigationBarItemCoerceValue(ConfigToolNavigationBarItem newValue)
        {
            // Anything but true, including null, keeps the current item; the property system then
            // sees no change and skips OnPropertyNavigationBarItemChanged.
            if (EndModifications() != true)
                return NavigationBarItem;

            return newValue;
        }

        private void OnCommitCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Commit is enabled only while the configuration is marked dirty; marking the args
            // handled stops other handlers from overriding this.
            args.CanExecute = IsConfigurationDirty;
            args.Handled = true;
        }

        private void OnCommitCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Errors are reported inside Commit, so the command is always marked handled.
            Commit();
            args.Handled = true;
        }

        private void OnDeleteCompleted(object sender, DeleteCompletedEventArgs e)
        {
            // Passes the deleter's args on with this page as the sender.
            if (DeleteCompleted != null)
                DeleteCompleted(this, e);
        }

        private void OnDeleterUpdateFailed(object sender, EventArgs e)
        {
            // After a failed update the page shows no entity and rolls back the current tab page,
            // then tells listeners the selection changed. The event args are null.
            DisplayEntity(Guid.Empty);
            Rollback();

            if (SelectedEntitiesChanged != null)
                SelectedEntitiesChanged(this, null);
        }

        private void OnProxyLoggingOff(object sender, LoggingOffEventArgs e)
        {
            // Skipped when another handler has already cancelled the log-off, so the user is not
            // asked again.
            if (e.Cancel == false)
            {
                bool? result = EndModifications();
                // Only an explicit false cancels the log-off; true or null lets it proceed.
                e.Cancel = result == false;
            }
        }

        private void OnProxyLogOff(object sender, LoggedOffEventArgs e)
        {
            Action action = new Action(() =>
            {
                DisplayEntity(Guid.Empty);
            });
            // Posted to the dispatcher instead of run inline, so clearing the displayed entity
            // happens on the UI thread after the log-off notification returns.
            Dispatcher.BeginInvoke(action, new object[] { });
        }

        /// <summary>
        /// Catches single camera preview command evaluation.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="Lantedor.Workspace.Commands.EvaluateCommandEventArgs"/> instance containing the event data.</param>
        private void OnCommandCloseVideoEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (PreviewControl != null)
            {
                args.CanExecute = true;
                args.Handled = true;
                m_isInPreviewVideoMode = false;
            }
        }

        private void OnPreviewControlClosed(object sender, EventArgs e)
        {
            // Releases the control and leaves preview mode when the control reports it has closed.
            ClosePreviewControl();
        }

        private void OnRollbackCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Same rule as Commit: rollback is enabled only while the configuration is dirty.
            args.CanExecute = IsConfigurationDirty;
            args.Handled = true;
        }

        private void OnRollbackCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Errors are shown inside Rollback, so the command is always marked handled.
            Rollback();
            args.Handled = true;
        }

        private static void OnPropertyActiveViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each static callback forwards to an instance method only when the changed object is
            // a ConfigurationPage.
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnActiveViewTypeChanged();
            }
        }

        private static void OnPropertyCurrentTabPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnCurrentTabPageChanged(e.OldValue, e.NewValue);
            }
        }

        private static void OnPropertyCustomItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnCurrentCustomItemTabPageChanged(e.OldValue, e.NewValue);
            }
        }

        private static void OnPropertyDefaultViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnDefaultViewTypeChanged();
            }
        }

        private static void OnPropertyDisplayedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnDisplayedEntityChanged();
            }
        }

        private static void OnPropertyIsShowPartitionsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnIsShowPartitionsEnabledChanged();
            }
        }

        private static void OnPropertyNavigationBarItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnNavigationBarItemChanged();
            }
        }

        private static void OnPropertyPartitionViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurationPage page = d as ConfigurationPage;
            if (page != null)
            {
                page.OnPartitionViewTypeChanged();
            }
        }

        private void OnActiveViewTypeChanged()
        {
            if (ActiveViewTypeChanged != null)
            {
                // Listeners are told to rebuild the browser view for the new ActiveViewType.
                ActiveViewTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the current page has been changed.
        /// </summary>
        protected virtual void OnCurrentTabPageChanged(object oldPage, object newPage)
        {
            //Add log with info of selected subpage.
            IConfigurationTabPage tab = newPage as IConfigurationTabPage;
            if (tab != null)
            {
                // Records the newly selected tab page's debug summary in the log's extra
                // information; a null or non-tab value is not logged.
                Lantedor.IO.GlogFile.AddExtraInformation("WorkspaceMonitor_LatestConfigPage", "Last selected subpage", tab.GetDebugSummary(), "UI");
            }

            if (CurrentTabPageChanged != null)
            {
                // Raised even when the new page is null, with both old and new values.
                CurrentTabPageChanged(this, new CurrentTabPageChangedEventArgs(oldPage, newPage));
            }
        }


        /// <summary>
        /// Called when the current page has been changed.
        /// </summary>
        protected virtual void OnCurrentCustomItemTabPageChanged(object oldPage, object newPage)
        {
            if (CurrentCustomItemTabPageChanged != null)
            {
                // Raised with the old and new CustomItem values, including when either is null.
                CurrentCustomItemTabPageChanged(this, new CurrentTabPageChangedEventArgs(oldPage, newPage));
            }
        }

        protected virtual void OnDisplayedEntityChanged()
        {
            // Skipped while an item is being selected internally, so the item switch does not
            // recurse into choosing an item again.
            if (!m_isSelectingNavigationBarItem)
            {
                // An unknown or empty Guid gives no entity, and the navigation item stays as it
                // is.
                IBOEntity newEntity = Proxy.EntityManager.GetEntity<IBOEntity>(DisplayedEntity);

                if (newEntity != null)
                {
                    // Look in current nav item first.
                    ConfigToolNavigationBarItem item = GetNavigationBarItem(newEntity.Type);
                    // GetNavigationBarItem prefers the current item, so an entity the current item
                    // already handles does not cause a switch.
                    if (item != null)
                    {
                        InternallySelectNavigationBarItem(item);
                    }
                }
            }

            // Listeners are not told about non-empty displayed entities set during an internal
            // item switch; clearing to Guid.Empty is always reported.
            if (!m_isSelectingNavigationBarItem || DisplayedEntity == Guid.Empty)
            {
                if (DisplayedEntityChanged != null)
                {
                    // Raised with a null sender.
                    DisplayedEntityChanged(null, EventArgs.Empty);
                }
            }

            // With no entity shown, nothing can be committed or rolled back, so the dirty flag is
            // cleared.
            if (DisplayedEntity == Guid.Empty && IsConfigurationDirty)
            {
                IsConfigurationDirty = false;
                // Invalidating both commands makes the workspace ask their evaluators again, which
                // now read the cleared dirty flag.
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Commit, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Rollback, null);
            }

            if (PreviewControl != null)
            {
                // An open preview follows the new entity when it can show it; otherwise the
                // preview is closed, which also leaves preview mode.
                if (PreviewControl.CanPreview(DisplayedEntity))
                {
                    PreviewControl.Preview(DisplayedEntity);
                }
                else
                {
                    ClosePreviewControl();
                }
            }
        }

        private void OnDefaultViewTypeChanged()
        {
            // The new default view becomes active only while partitions are hidden.
            if (IsShowPartitionsEnabled == false)
            {
                ActiveViewType = DefaultViewType;
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (CurrentTabPage != null)
            {
                // The current tab page takes the page's active state whenever it changes.
                CurrentTabPage.IsActive = IsActive;
            }
        }

        private void OnIsShowPartitionsEnabledChanged()
        {
            if (IsShowPartitionsEnabledChanged != null)
            {
                // Only raises the event; ActiveViewType is updated when UpdateActiveView is
                // called.
                IsShowPartitionsEnabledChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnNavigationBarItemChanged()
        {
            // Cleared before the rest so CurrentCustomItemTabPageChanged reports the old custom
            // item going away before the list is refilled.
            CustomItem = null;
            m_customItems.Clear();
            // Roles and custom items are emptied even when the new item is null; entity types and
            // view types keep their previous values in that case.
            RoleTypes.Clear();

            ConfigToolNavigationBarItem item = NavigationBarItem;
            if (item != null)
            {
                m_entityTypes.Clear();
                if (item.EntityTypes != null)
                {
                    // Copies the new item's entity types, roles and sub-items into this page's own
                    // collections, which the browser and the bound views read.
                    m_entityTypes.AddRange(item.EntityTypes);
                }

                if (item.SubItems != null)
                {
                    foreach (var subItem in item.SubItems)
                    {
                        m_customItems.Add(subItem);
                    }
                }

                m_roleTypes.Clear();
                if (item.Roles != null)
                {
                    m_roleTypes.AddRange(item.Roles);
                }

                // Setting these runs OnDefaultViewTypeChanged and OnPartitionViewTypeChanged,
                // which update ActiveViewType depending on whether partitions are shown.
                DefaultViewType = item.DefaultViewType;
                PartitionViewType = item.PartitionViewType;

                // Always refresh the browser
                RefreshBrowser();

                // A single custom item is selected automatically; with several, the user has to
                // choose one.
                if (m_customItems.Count == 1)
                {
                    CustomItem = m_customItems[0];
                }

                // We need to update the entity types on the workspace if it has already been initialized.
                if (IsInitialized && Workspace != null && Workspace.ActiveMonitor != null)
                {
                    Workspace.ActiveMonitor.IsDirty = true;
                }
            }
        }

        private void OnPartitionViewTypeChanged()
        {
            // The new partition view becomes active only while partitions are shown.
            if (IsShowPartitionsEnabled)
            {
                ActiveViewType = PartitionViewType;
            }
        }

        protected void OnRefreshRequired(RefreshRequiredEventArgs e)
        {
            if (RefreshRequired != null)
            {
                RefreshRequired(this, e);
            }
        }

        /// <summary>
        /// Replaces the selection, raises SelectedEntitiesChanged, and then, unless a navigation
        /// item is being selected, picks the entity to display and updates the preview.
        /// </summary>
        private void SetSelectedItems(IEnumerable<BrowserItem> items)
        {
            m_selectedEntities.Clear();
            // Both lists are cleared first, so a null argument leaves an empty selection.
            m_selectedItems.Clear();

            if (items != null)
            {
                foreach (BrowserItem item in items)
                {
                    m_selectedEntities.Add(item.Guid);
                    m_selectedItems.Add(item);
                }
            }

            // Raised before the displayed entity is updated; this is the re-entry that the guard
            // in DisplayEntity stops.
            if (SelectedEntitiesChanged != null)
            {
                SelectedEntitiesChanged(this, EventArgs.Empty);
            }

            // A single entity is displayed only when all selected items share one Guid. Examples:
            // [A, A] gives A, [A, B] gives Guid.Empty, and an empty selection gives Guid.Empty.
            if (!m_isSelectingNavigationBarItem)
            {
                Guid entity = Guid.Empty;
                foreach (Guid guid in m_selectedEntities)
                {
                    if (entity == Guid.Empty)
                    {
                        entity = guid;
                    }
                    else if (guid != entity)
                    {
                        // Multiple entities selected. Display empty config page. 
                        entity = Guid.Empty;
                        break;
                    }
                }

                DisplayEntity(entity);
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(entity);
                // Selecting another camera while in preview mode reopens a preview when none is
                // open. Any other selection leaves preview mode and closes an open preview.
                if (camera != null && m_isInPreviewVideoMode)
                {
                    ShowPreviewVideo();
                }
                else
                {
                    m_isInPreviewVideoMode = false;

                    if (PreviewControl != null)
                    {
                        ClosePreviewControl();
                    }
                }
            }
            else if (items == null || items.Count() == 0)
            {
                DisplayEntity(Guid.Empty);
                // When the displayed entity ends up empty, ShowPreviewVideo finds no camera and
                // opens nothing.
                ShowPreviewVideo();
            }
        }

        private void SubscribeProxy()
        {
            // Without a proxy no handlers are attached, so unsaved changes are not checked at
            // log-off.
            if (Proxy != null)
            {
                Proxy.LoggingOff += OnProxyLoggingOff;
                Proxy.LoggedOff += OnProxyLogOff;
            }
        }

        /// <summary>
        /// Switches the view to a view supporting partitions if the current one does not.
        /// </summary>
        private void SwitchToPartitionView()
        {
            // Returns without changes when partitions are already shown or when the default view
            // already supports partitions.
            if (IsShowPartitionsEnabled)
            {
                // Partition view already showing
                return;
            }

            // Same rule as SupportsPartitions, applied to the default view only.
            if (DefaultViewType != null && (DefaultViewType.IsSubclassOf(typeof(EntityBrowserPartitionView)) || DefaultViewType == typeof(EntityBrowserPartitionView)))
            {
                // Default view supports partitions
                return;
            }

            //Switch to partition view by showing partitions
            IsShowPartitionsEnabled = true;
        }

        private void UnsubscribeProxy()
        {
            // Removes exactly the two handlers SubscribeProxy added; removing handlers that were
            // never added has no effect.
            if (Proxy != null)
            {
                Proxy.LoggingOff -= OnProxyLoggingOff;
                Proxy.LoggedOff -= OnProxyLogOff;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Configuration page serialization data
        /// </summary>
        [DataContract(Name = "ConfigurationPageSerializationData")]
        [KnownType(typeof(EntityType))]
        [KnownType(typeof(SubTask))]
        protected class ConfigurationPageSerializationData : PageLayoutBaseSerializationData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the selected sub task.
            /// </summary>
            /// <value>The selected sub task.</value>
            [DataMember(Name = "SelectedSubTask")]
            public object SelectedSubTask { get; set; }

            #endregion
        }

        #endregion
    }
}
