/*
 * Builds the list of views an entity browser offers and pushes the chosen view's settings into
 * that browser. A host first calls Initialize. It then calls GetTypeItems to group the presenter's
 * entity types into an All item, a logical view, cardholder and user groups and single-type items,
 * and GetInitialView to pick one of them. ApplyTypeFilter sets the browser's view type, entity
 * types, exclusions and selectable types, then starts a refresh. When the refresh ends, pending
 * included and excluded checked entities are applied once and cleared, and Refreshed is raised;
 * later type changes reapply the last chosen item.
 */
namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Concurrency;
    using Lantedor.Sentinel.Common.Config;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Define = Lantedor.Sentinel.Common.Config.Define;
    using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;

    /// <summary>
    /// Entity browser presenter that handles displaying multiple entity types in a single entity browser.
    /// </summary>
    public class MultiViewEntityBrowserPresenter : DependencyObject, IDisposable
    {
        /// <summary>
        /// Current entity type item.
        /// </summary>
        private EntityTypeItem m_currentItem;
        /// <summary>
        /// The combo box items that holds the type display name.
        /// </summary>
        private EntityTypeItem m_allItem, m_cardholdersItem, m_logicalViewItem, m_usersItem;
        /// <summary>
        /// Whether the object has been disposed.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Entity browser user control
        /// </summary>
        private EntityBrowser m_entityBrowser;
        /// <summary>
        /// The workspace.
        /// </summary>
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;
        /// <summary>
        /// Dependency property Application types.
        /// </summary>
        public static readonly DependencyProperty ApplicationTypesProperty = DependencyProperty.Register(
            nameof(ApplicationTypes), typeof(List<ApplicationType>), typeof(MultiViewEntityBrowserPresenter), new PropertyMetadata(
                new List<ApplicationType>(), OnPropertyTypesChanged));

        /// <summary>
        /// Dependency property include system configuration.
        /// </summary>
        public static readonly DependencyProperty IncludeSystemConfigProperty = DependencyProperty.Register(
            nameof(IncludeSystemConfig), typeof(bool), typeof(MultiViewEntityBrowserPresenter), new PropertyMetadata(false));

        /// <summary>
        /// Dependency property role types.
        /// </summary>
        public static readonly DependencyProperty RoleTypesProperty = DependencyProperty.Register(
            nameof(RoleTypes), typeof(List<Guid>), typeof(MultiViewEntityBrowserPresenter), new PropertyMetadata(
                new List<Guid>(), OnPropertyTypesChanged));

        /// <summary>
        /// The cardholder item types
        /// </summary>
        private ReadOnlyCollection<EntityType> m_cardholderItemTypes = new ReadOnlyCollection<EntityType>(new List<EntityType>
        {
            EntityType.Cardholder,
            EntityType.Credential,
            EntityType.CardholderGroup,
            EntityType.CredentialFormat
        });

        /// <summary>
        /// The user item types.
        /// </summary>
        private ReadOnlyCollection<EntityType> m_userItemTypes = new ReadOnlyCollection<EntityType>(new List<EntityType>
        {
            EntityType.User,
            EntityType.UserGroup
        });

        /// <summary>
        /// Zero-arg constructor
        /// </summary>
        public MultiViewEntityBrowserPresenter()
        {
            // Every collection is created before SubscribeCollections runs, because that method
            // skips a null collection and no handler would be attached to a collection assigned
            // afterwards.
            CardholdersEntityTypes = new EntityTypeCollection();
            EntityTypes = new EntityTypeCollection();
            HierarchicalEntityTypes = new EntityTypeCollection();
            UsersEntityTypes = new EntityTypeCollection();
            ExcludedEntities = new List<Guid>();
            // Assigning a new list gives this instance its own list instead of the metadata
            // default, which WPF shares among all presenters. The assignment fires
            // OnPropertyTypesChanged, which does nothing yet because no item has been chosen.
            RoleTypes = new List<Guid>();
            ApplicationTypes = new List<ApplicationType>();
            OverridenProviders = new Dictionary<EntityType, Type>();
            OverridenSelectableEntityTypes = new Dictionary<EntityType, List<EntityType>>();
            SelectableEntitySubTypes = new ObservableCollection<byte>();
            SelectableEntityTypes = new ObservableCollection<EntityType>();

            // From here on, adding or removing entity types, selectable types or sub-types
            // reapplies the filter for the current item and so refreshes the browser.
            SubscribeCollections();
        }

        /// <summary>
        /// Occurs just after the multi-view browser gets refreshed.
        /// </summary>
        public event EventHandler Refreshed;

        /// <summary>
        /// Application types property.
        /// </summary>
        public List<ApplicationType> ApplicationTypes
        {
            // The change callback fires only when a different list is assigned; adding to the
            // existing list in place neither refreshes the browser nor reaches a logged-on users
            // provider.
            get { return (List<ApplicationType>)GetValue(ApplicationTypesProperty); }
            set { SetValue(ApplicationTypesProperty, value); }
        }

        /// <summary>
        /// Gets the cardholders' entity types.
        /// </summary>
        public EntityTypeCollection CardholdersEntityTypes { get; private set; }

        /// <summary>
        /// Get or sets whether or not to clear checked items when changing the entity browser entity type.
        /// </summary>
        public bool ClearCheckedItemsOnEntityTypeSelection { get; set; }

        /// <summary>
        /// Gets the entity types.
        /// </summary>
        public IEntityTypeCollection EntityTypes { get; private set; }

        /// <summary>
        /// Gets or sets the EntityBrowser checked entities to exclude.
        /// </summary>
        public List<Guid> ExcludedCheckedEntities { get; set; }

        /// <summary>
        /// Gets or sets the EntityBrowser excluded entities.
        /// </summary>
        public List<Guid> ExcludedEntities { get; private set; }

        /// <summary>
        /// Gets the hierarchical entity types.
        /// </summary>
        public EntityTypeCollection HierarchicalEntityTypes { get; private set; }

        /// <summary>
        /// Gets or sets the EntityBrowser checked entities to include.
        /// </summary>
        public List<Guid> IncludedCheckedEntities { get; set; }

        /// <summary>
        /// Include system entity types.
        /// </summary>
        public bool IncludeSystemConfig
        {
            get { return (bool)GetValue(IncludeSystemConfigProperty); }
            set { SetValue(IncludeSystemConfigProperty, value); }
        }

        /// <summary>
        /// Is the multi-view browser loaded?
        /// </summary>
        public bool IsLoaded { get; set; }


        /// <summary>
        /// Get or sets the providers that override the ones initially set on the entity types in the browser.
        /// </summary>
        public Dictionary<EntityType, Type> OverridenProviders { get; private set; }

        /// <summary>
        /// Get or sets the selectable entity types that override the initial selectable entity types.
        /// </summary>
        public Dictionary<EntityType, List<EntityType>> OverridenSelectableEntityTypes { get; private set; }

        /// <summary>
        /// Role types property.
        /// </summary>
        public List<Guid> RoleTypes
        {
            // Like ApplicationTypes, only assigning a new list triggers a reapply. The list is
            // copied into the browser's role types only when the browser picks its own mode and
            // shows roles.
            get { return (List<Guid>)GetValue(RoleTypesProperty); }
            set { SetValue(RoleTypesProperty, value); }
        }

        /// <summary>
        /// Gets the selectable entity sub-types.
        /// </summary>
        public ObservableCollection<byte> SelectableEntitySubTypes { get; private set; }

        /// <summary>
        /// Gets the selectable entity types.
        /// </summary>
        public ObservableCollection<EntityType> SelectableEntityTypes { get; private set; }

        /// <summary>
        /// Gets the users' entity types.
        /// </summary>
        public EntityTypeCollection UsersEntityTypes { get; private set; }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer's Dispose(false) does no work, so skipping it loses nothing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Only an explicit Dispose does any work, since the finalizer passes false; the flag
            // turns a second Dispose into a no-op.
            if (disposing && !m_disposed)
            {
                // Detaching the handlers stops later collection edits from driving ApplyTypeFilter
                // and refreshing the browser.
                UnsubscribeCollections();

                m_disposed = true;
            }
        }

        /// <summary>
        /// Called before finalization.
        /// </summary>
        ~MultiViewEntityBrowserPresenter()
        {
            Dispose(false);
        }

        /// <summary>
        /// Called when the types change.
        /// </summary>
        /// <param name="d">The dependency object responsible for the refresh.</param>
        /// <param name="e">The event data.</param>
        private static void OnPropertyTypesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shared change callback for ApplicationTypes and RoleTypes; any other dependency
            // object is ignored.
            var multiViewBrowser = d as MultiViewEntityBrowserPresenter;
            if (multiViewBrowser != null)
            {
                multiViewBrowser.OnTypesChanged();
            }
        }

        /// <summary>
        /// Called when the <see cref="EntityBrowser"/> refresh has completed.
        /// </summary>
        /// <param name="asyncResult"></param>
        private void OnEntityBrowserRefreshed(IAsyncResult asyncResult)
        {
            // Records whether completion will come from the asynchronous check chain, so that
            // CompleteBrowserRefresh runs exactly once on every path.
            bool needsChecking = false;
            if (IncludedCheckedEntities != null)
            {
                // A checkable browser gets the entities checked asynchronously and then shows only
                // checked entities. Excluded ones are removed afterwards, and completion waits for
                // the last callback in the chain.
                if (m_entityBrowser.IsCheckable)
                {
                    needsChecking = true;
                    Callflow.BeginExecuteNow(m_entityBrowser.CheckItemsAsync(IncludedCheckedEntities), (includeResult) =>
                    {
                        m_entityBrowser.ShowOnlyCheckedEntities = true;
                        // A null or empty exclusion list skips the second asynchronous step and
                        // completes straight away.
                        if (ExcludedCheckedEntities != null && ExcludedCheckedEntities.Count > 0)
                        {
                            Callflow.BeginExecuteNow(m_entityBrowser.ExcludeCheckedItemsAsync(ExcludedCheckedEntities), (excludeResult) =>
                            {
                                CompleteBrowserRefresh();
                            });
                        }
                        else
                        {
                            CompleteBrowserRefresh();
                        }
                    });
                }
                else
                {
                    // A non-checkable browser selects the entities instead. This is synchronous,
                    // so needsChecking stays false and completion runs below.
                    List<BrowserItemContext> contexts = new List<BrowserItemContext>();
                    foreach (Guid guid in IncludedCheckedEntities)
                    {
                        contexts.Add(new BrowserItemContext(guid));
                    }

                    m_entityBrowser.SelectEntities(contexts);
                }
            }

            // Reached directly when there is nothing to check, or after a selection in a
            // non-checkable browser.
            if (!needsChecking)
            {
                CompleteBrowserRefresh();
            }
        }

        /// <summary>
        /// Called when the types change.
        /// </summary>
        private void OnTypesChanged()
        {
            // m_currentItem stays null until ApplyTypeFilter has been called once, so collection
            // changes made during setup have no effect.
            ApplyTypeFilter(m_currentItem);
        }

        /// <summary>
        /// Called when the types change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTypesChanged(object sender, EventArgs e)
        {
            OnTypesChanged();
        }

        /// <summary>
        /// Apply type filter
        /// </summary>
        /// <param name="item"></param>
        public void ApplyTypeFilter(EntityTypeItem item)
        {
            // The item is stored before the null checks, so a later type change can reapply it
            // once Initialize has supplied the browser.
            m_currentItem = item;
            if (item == null || m_entityBrowser == null)
                return;

            // The view type is set first because its result decides whether role types are copied
            // and whether the browser picks its own mode.
            bool wasViewTypeSet = SetBrowserViewType(item);
            SetBrowserEntityTypes(item, wasViewTypeSet);
            SetBrowserExcludedEntities();

            if (!wasViewTypeSet)
            {
                // With no override and no logical view chosen, the browser picks its provider
                // itself from the entity types just set.
                m_entityBrowser.AutoDetermineMode();
            }

            // setting application types
            if (m_entityBrowser.Provider is EntityBrowserLoggedOnUsersView && ApplicationTypes != null && ApplicationTypes.Count > 0)
            {
                ((EntityBrowserLoggedOnUsersView)m_entityBrowser.Provider).ApplicationTypes = ApplicationTypes;
            }

            // Selectable types come after the entity types because they are filtered against the
            // browser's new EntityTypes.
            SetBrowserSelectableEntityTypes(item);
            m_entityBrowser.ClearFilter();
            // The refresh reports back to OnEntityBrowserRefreshed, which applies pending checked
            // entities and raises Refreshed.
            m_entityBrowser.Refresh(true, OnEntityBrowserRefreshed, null);
        }

        /// <summary>
        /// Clears the overriden provider.
        /// </summary>
        public void ClearOverridenProviders()
        {
            // After clearing, the next ApplyTypeFilter shows the logical view for the System item
            // and lets the browser pick its own mode for the others.
            OverridenProviders.Clear();
        }

        /// <summary>
        /// Gets the browser entity types based on the specified type.
        /// </summary>
        /// <param name="item">The type to check.</param>
        /// <returns>List of browser entity types.</returns>
        public EntityTypeCollection GetBrowserEntityTypes(EntityTypeItem item)
        {
            // A new collection is built on every call, so callers can change it without touching
            // the presenter's collections.
            EntityTypeCollection entityTypes = new EntityTypeCollection();
            // Grouped items are recognised by comparison with the fields set when the type items
            // were built. Any other item stands for its own single type.
            if (item.Equals(m_allItem))
            {
                entityTypes.AddRange(EntityTypes);
            }
            else if (item.Equals(m_logicalViewItem))
            {
                entityTypes.AddRange(HierarchicalEntityTypes);
            }
            else if (item.Equals(m_cardholdersItem))
            {
                entityTypes.AddRange(CardholdersEntityTypes);
            }
            else if (item.Equals(m_usersItem))
            {
                entityTypes.AddRange(UsersEntityTypes);
            }
            else if (!entityTypes.Contains(item.Type))
            {
                // A single-type item takes the sub-types listed for its type in EntityTypes. The
                // null-conditional passes null sub-types when no list comes back for that type.
                entityTypes.Add(item.Type, EntityTypes[item.Type]?.ToArray());
            }

            return entityTypes;
        }

        /// <summary>
        /// Gets the initial view selected.
        /// </summary>
        /// <param name="typeItems">The available type items.</param>
        /// <returns>The initial type item.</returns>
        public EntityTypeItem GetInitialView(List<EntityTypeItem> typeItems)
        {
            // This overload passes null checked entities, so it never chooses the All item for
            // that reason and falls through to the later rules.
            return GetInitialView(typeItems, EntityType.Unknown, null);
        }

        /// <summary>
        /// Gets the initial view selected.
        /// </summary>
        /// <param name="typeItems">The available type items.</param>
        /// <param name="defaultEntityType">The entity type to select by default.</param>
        /// <param name="includedCheckedEntities">The included checked entities.</param>
        /// <returns>The initial type item.</returns>
        public EntityTypeItem GetInitialView(List<EntityTypeItem> typeItems, EntityType defaultEntityType, List<Guid> includedCheckedEntities)
        {
            // Rules run in priority order and the first match wins. For example, with no checked
            // entities and a default type that matches an item, that item is returned even when a
            // logical view exists.
            EntityTypeItem initialTypeItem = null;
            // Pending checked entities take precedence over every other rule, as long as an All
            // item was built.
            if (includedCheckedEntities != null && m_allItem != null)
            {
                initialTypeItem = m_allItem;
            }
            else if (defaultEntityType != EntityType.Unknown && typeItems.Any(x => x.Type == defaultEntityType))
            {
                initialTypeItem = typeItems.Find(x => x.Type == defaultEntityType);
            }
            else if (m_logicalViewItem != null && Define.GlobalTypes.HierarchichalEntityTypes.Contains(EntityTypes))
            {
                initialTypeItem = m_logicalViewItem;
            }
            else if (m_allItem != null)
            {
                initialTypeItem = m_allItem;
            }
            else if (typeItems.Count > 0)
            {
                // m_allItem is null when GetTypeItems built at most one item, so the first item is
                // used; an empty list returns null.
                initialTypeItem = typeItems[0];
            }

            return initialTypeItem;
        }

        /// <summary>
        /// Gets all the entity type items that can be displayed in the browser.
        /// </summary>
        /// <param name="supportsHierarchicalViews">Checks if users and cardholders hierarchical views are supported.</param>
        /// <returns>The list of type items.</returns>
        public List<EntityTypeItem> GetTypeItems(bool supportsHierarchicalViews)
        {
            // The All item and the three grouped collections are rebuilt from scratch on every
            // call.
            m_allItem = null;
            m_logicalViewItem = null;
            HierarchicalEntityTypes.Clear();
            UsersEntityTypes.Clear();
            CardholdersEntityTypes.Clear();

            var typeItems = new List<EntityTypeItem>();
            foreach (EntityType entityType in EntityTypes)
            {
                // A type is listed only when a workspace proxy exists and its security manager
                // allows the type to be displayed. Without a proxy, the result is an empty list.
                if (m_workspace?.Proxy != null && m_workspace.Proxy.SecurityManager.IsEntityTypeDisplayed(entityType))
                {
                    var subTypes = EntityTypes[entityType].ToArray();
                    var hierarchicalSubTypes = Define.GlobalTypes.HierarchichalEntityTypes[entityType];

                    if (entityType == EntityType.Partition)
                    {
                        // Partition's own sub-types are replaced with a single fixed sub-type
                        // value before the comparison with the hierarchical sub-types.
                        subTypes = ((byte)8).ObjectToList().ToArray();
                    }

                    // Example with illustrative values: sub-types {1, 2} against hierarchical
                    // sub-types {2, 3} give {2}.
                    var included = subTypes.Intersect(hierarchicalSubTypes).ToArray();
                    if (supportsHierarchicalViews && Define.GlobalTypes.HierarchichalEntityTypes.Contains(entityType))
                    {
                        // The type joins the logical view in three cases: the global table lists
                        // no sub-types for it, the type has no sub-types of its own, or the two
                        // lists overlap. A type whose sub-types share nothing with the table goes
                        // straight to the grouping below.
                        if (!hierarchicalSubTypes.Any() || !subTypes.Any() || included.Any())
                        {
                            if (hierarchicalSubTypes.Any())
                            {
                                if (subTypes.Any())
                                {
                                    // With {1, 2} and {2, 3}, the logical view gets the type with
                                    // {2}. Sub-type 1 is not hierarchical, so the type also keeps
                                    // its own item below. With {2} alone every sub-type is
                                    // hierarchical, and the type's own item is skipped.
                                    this.HierarchicalEntityTypes.Add(entityType, included.ToArray());

                                    if (!subTypes.Except(hierarchicalSubTypes).Any())
                                    {
                                        // Skip adding the item that the hierarchical entities belong to.
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A type with no sub-types of its own takes all sub-types from
                                    // the global table into the logical view, and still gets its
                                    // own item below.
                                    this.HierarchicalEntityTypes.Add(entityType, hierarchicalSubTypes.ToArray());
                                }
                            }
                            else
                            {
                                // A type for which the table lists no hierarchical sub-types
                                // appears only inside the logical view.
                                this.HierarchicalEntityTypes.Add(entityType, subTypes);
                                // Skip adding the item that the hierarchical entities belong to.
                                continue;
                            }
                        }
                    }

                    // User and cardholder types are gathered into groups only when hierarchical
                    // views are supported; otherwise they fall through and get plain items.
                    if (supportsHierarchicalViews && m_userItemTypes.Contains(entityType))
                    {
                        UsersEntityTypes.Add(entityType, subTypes);
                    }
                    else if (supportsHierarchicalViews && m_cardholderItemTypes.Contains(entityType))
                    {
                        CardholdersEntityTypes.Add(entityType, subTypes);
                    }
                    else if (IncludeSystemConfig || entityType != EntityType.System)
                    {
                        // The System type gets its own item only when IncludeSystemConfig is set.
                        typeItems.Add(new EntityTypeItem(entityType));
                    }
                }
            }

            // Items that hold selectable entity types need to be placed first.
            InsertCardholders(typeItems);
            InsertUsers(typeItems);
            InsertLogicalView(typeItems);

            // Sorting by Name sets the final order of every item, grouped ones included, so the
            // positions given by the Insert calls above are not kept. Only the All item, added
            // after sorting, keeps its place at the top.
            var sortedTypeItems =
                (from type in typeItems
                 orderby type.Name
                 select type).ToList();

            // The All item is added only when at least two items exist. With one item or none,
            // m_allItem stays null from the reset above.
            InsertAllItem(sortedTypeItems);
            return sortedTypeItems;
        }

        /// <summary>
        /// Initialized the object.
        /// </summary>
        /// <param name="workspace">The current SDK environment</param>
        /// <param name="entityBrowser">The entity browser to use.</param>
        public void Initialize(IWorkspace workspace, EntityBrowser entityBrowser)
        {
            // Must run before ApplyTypeFilter or GetTypeItems can do any work. Without the
            // browser, ApplyTypeFilter returns early; without a workspace proxy, GetTypeItems
            // lists no types.
            m_workspace = workspace;
            m_entityBrowser = entityBrowser;
        }

        /// <summary>
        /// Overrides the provider for the all option.
        /// </summary>
        /// <param name="providerType">Type of the provider.</param>
        public void OverrideProvider(Type providerType)
        {
            var providers = OverridenProviders;
            // EntityType.Unknown is also the type of the All item. So this provider serves the All
            // view and, in SetBrowserViewType, every item that has no override of its own. Both
            // branches leave providers[Unknown] equal to providerType.
            if (!providers.ContainsKey(EntityType.Unknown))
            {
                providers.Add(EntityType.Unknown, providerType);
            }
            else
            {
                providers[EntityType.Unknown] = providerType;
            }
        }

        /// <summary>
        /// Overrides the specified entity type's provider.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="providerType">Type of the provider.</param>
        public void OverrideProvider(EntityType entityType, Type providerType)
        {
            // Every hierarchical type is keyed under System, the type of the logical view item.
            // The override therefore applies to the logical view, not to that type's own item.
            if (Define.GlobalTypes.HierarchichalEntityTypes.Contains(entityType))
            {
                entityType = EntityType.System;
            }

            var providers = OverridenProviders;
            if (!providers.ContainsKey(entityType))
            {
                providers.Add(entityType, providerType);
            }
            else
            {
                providers[entityType] = providerType;
            }
        }

        /// <summary>
        /// Completes browser refresh operation.
        /// </summary>
        private void CompleteBrowserRefresh()
        {
            // A single checked item is scrolled into view, unless the browser is filtered to show
            // only checked entities.
            if (m_entityBrowser.IsCheckable && m_entityBrowser.CheckedItems.Count == 1 && !m_entityBrowser.ShowOnlyCheckedEntities)
            {
                var guid = m_entityBrowser.CheckedItems[0];
                m_entityBrowser.EnsureVisible(guid);
            }

            // Clearing both lists makes them apply to one refresh only, so later refreshes caused
            // by type changes do not check these entities again.
            this.IncludedCheckedEntities = null;
            this.ExcludedCheckedEntities = null;

            if (Refreshed != null)
                Refreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inserts the "All" entity type item at the top of the list.
        /// </summary>
        /// <param name="typeItems">The type items list.</param>
        private void InsertAllItem(List<EntityTypeItem> typeItems)
        {
            // With one item or none, a catch-all choice would add nothing, so none is created.
            if (typeItems.Count > 1)
            {
                m_allItem = new EntityTypeItem(EntityType.Unknown, TLanguage.GetString(11849), ImageProvider.GetImageSource(SmallImage.AllEntities));
                typeItems.Insert(0, m_allItem);
            }
        }

        /// <summary>
        /// Inserts the cardholders based on the selectable entity types.
        /// </summary>
        /// <param name="typeItems">The type items.</param>
        private void InsertCardholders(List<EntityTypeItem> typeItems)
        {
            // A single cardholder type is added as an ordinary item of that type instead of a
            // group, and m_cardholdersItem is left unchanged.
            if (CardholdersEntityTypes.Count == 1)
            {
                foreach (EntityType cardholderEntityType in CardholdersEntityTypes)
                {
                    var cardholderItem = new EntityTypeItem(cardholderEntityType);
                    typeItems.Add(cardholderItem);
                }
            }
            else if (CardholdersEntityTypes.Count > 1)
            {

                // The group label depends on whether cardholder groups are among the collected
                // types.
                string name = CardholdersEntityTypes.Contains(EntityType.CardholderGroup) ? TLanguage.GetString(10175) : TLanguage.GetString(146);
                // The group item uses the Cardholder type, so GetBrowserEntityTypes tells it apart
                // from a plain Cardholder item only by comparison with this field.
                m_cardholdersItem = new EntityTypeItem(EntityType.Cardholder, name, ImageProvider.GetImageSource(SmallImage.Cardholders));
                typeItems.Insert(0, m_cardholdersItem);
            }
        }

        /// <summary>
        /// Inserts the logical view based on the selectable entity types.
        /// </summary>
        /// <param name="typeItems">The type items.</param>
        private void InsertLogicalView(List<EntityTypeItem> typeItems)
        {
            if (HierarchicalEntityTypes.Count > 0)
            {
                // The logical view item uses the System type. SetBrowserViewType maps that type to
                // the logical view provider, and OverrideProvider uses it as the key for all
                // hierarchical types.
                m_logicalViewItem = new EntityTypeItem(EntityType.System, TLanguage.GetString(3483), ImageProvider.GetImageSource(SmallImage.LogicalView));
                typeItems.Insert(0, m_logicalViewItem);
            }
        }

        /// <summary>
        /// Inserts the users based on the selectable entity types.
        /// </summary>
        /// <param name="typeItems">The type items.</param>
        private void InsertUsers(List<EntityTypeItem> typeItems)
        {
            // Same rule as for cardholders: one user type becomes a plain item, and several become
            // a group item of type User.
            if (UsersEntityTypes.Count == 1)
            {
                foreach (EntityType userEntityType in UsersEntityTypes)
                {
                    var userItem = new EntityTypeItem(userEntityType);
                    typeItems.Add(userItem);
                }
            }
            else if (UsersEntityTypes.Count > 1)
            {
                m_usersItem = new EntityTypeItem(EntityType.User, TLanguage.GetString(89), ImageProvider.GetImageSource(SmallImage.Users));
                typeItems.Insert(0, m_usersItem);
            }
        }

        /// <summary>
        /// Sets the browser entity types.
        /// </summary>
        /// <param name="item">The current entity type item.</param>
        /// <param name="wasViewTypeSet">True or false.</param>
        private void SetBrowserEntityTypes(EntityTypeItem item, bool wasViewTypeSet)
        {
            // The browser's previous types are cleared only when the presenter has types of its
            // own. With an empty presenter collection, the browser's existing types stay and the
            // item's types are added to them.
            if (EntityTypes.Count > 0)
            {
                m_entityBrowser.EntityTypes.Clear();
            }

            m_entityBrowser.EntityTypes.AddRange(GetBrowserEntityTypes(item));
            // Role types are reset only when the browser picks its own mode; an overridden view or
            // the logical view keeps whatever role types it had.
            if (!wasViewTypeSet)
            {
                m_entityBrowser.RoleTypes.Clear();
                if (m_entityBrowser.EntityTypes.Contains(EntityType.Role))
                {
                    m_entityBrowser.RoleTypes.AddRange(RoleTypes);
                }
            }
        }

        /// <summary>
        /// Sets the browser excluded entities.
        /// </summary>
        private void SetBrowserExcludedEntities()
        {
            // Example: 1,500 exclusions with 20 default system entities leave 1,480 others, which
            // is over the limit, so the browser gets only the 20 system ones. With 1,010
            // exclusions and 20 system ones, 990 remain, so the full list is passed.
            if (ExcludedEntities.Count > 1000)
            {
                List<Guid> systemEntites = new List<Guid>();
                foreach (Guid entity in ExcludedEntities)
                {
                    if (Guids.IsDefaultSystemGuid(entity))
                    {
                        systemEntites.Add(entity);
                    }
                }

                if (ExcludedEntities.Count - systemEntites.Count > 1000)
                {
                    m_entityBrowser.ExcludedEntities = systemEntites;
                }
                else
                {
                    m_entityBrowser.ExcludedEntities = ExcludedEntities;
                }
            }
            else
            {
                // An empty list leaves the browser's excluded entities untouched, so exclusions
                // from an earlier call remain.
                if (ExcludedEntities.Count > 0)
                {
                    m_entityBrowser.ExcludedEntities = ExcludedEntities;
                }
            }
        }

        /// <summary>
        /// Sets the browser's selectable entity types.
        /// </summary>
        private void SetBrowserSelectableEntityTypes(EntityTypeItem item)
        {
            // Cleared first so that selectable types from the previous view do not carry over.
            m_entityBrowser.SelectableEntityTypes.Clear();
            EntityType entityType = item.Type;

            // Set the overriden selectable entity types
            List<EntityType> overridenSelectableEntityTypes;
            // An override keyed by the item's type replaces the general list entirely. Its entries
            // are kept only when the browser shows that type, and duplicates are dropped.
            if (OverridenSelectableEntityTypes.TryGetValue(entityType, out overridenSelectableEntityTypes))
            {
                foreach (EntityType attendanceItem in overridenSelectableEntityTypes)
                {
                    if (m_entityBrowser.EntityTypes.Contains(attendanceItem) && !m_entityBrowser.SelectableEntityTypes.Contains(attendanceItem))
                    {
                        m_entityBrowser.SelectableEntityTypes.Add(attendanceItem);
                    }
                }
            }
            else
            {
                // set the selectable entity types
                foreach (EntityType selectableEntityType in SelectableEntityTypes)
                {
                    // The general list is filtered the same way, against the browser's entity
                    // types, but without the duplicate check.
                    if (m_entityBrowser.EntityTypes.Contains(selectableEntityType))
                    {
                        m_entityBrowser.SelectableEntityTypes.Add(selectableEntityType);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the browser's view type.
        /// </summary>
        /// <param name="item">The current entity type item.</param>
        /// <returns>True or false.</returns>
        private bool SetBrowserViewType(EntityTypeItem item)
        {
            // With this option on, switching views in a loaded, checkable browser unchecks
            // everything by starting a check of an empty list.
            if (ClearCheckedItemsOnEntityTypeSelection && IsLoaded && m_entityBrowser.IsCheckable)
            {
                m_entityBrowser.BeginCheckItems(new List<Guid>());
            }

            EntityType entityType = item.Type;

            // Was a provider overriden for this entity type?
            Type typeToOverride;
            // Lookup order: first an override for the item's own type, then the catch-all override
            // stored under Unknown, then the logical view for the System item. Returning true
            // tells ApplyTypeFilter the view is fixed, so the browser does not pick its own mode
            // and role types are left alone.
            if (OverridenProviders.TryGetValue(entityType, out typeToOverride))
            {
                m_entityBrowser.ViewType = typeToOverride;
                return true;
            }

            // Was a provider overriden for all?
            if (OverridenProviders.TryGetValue(EntityType.Unknown, out typeToOverride))
            {
                m_entityBrowser.ViewType = typeToOverride;
                return true;
            }

            // The System item is the logical view item built by InsertLogicalView; it gets the
            // logical view provider only when the browser supports hierarchical views.
            if (m_entityBrowser.SupportsHierarchicalViews && entityType == EntityType.System)
            {
                m_entityBrowser.ViewType = typeof(EntityBrowserLogicalView);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subscribes to the available browser collections.
        /// </summary>
        private void SubscribeCollections()
        {
            // One handler serves all three collections, so an edit to any of them reapplies the
            // current item.
            if (EntityTypes != null)
            {
                EntityTypes.CollectionChanged += OnTypesChanged;
            }

            if (SelectableEntityTypes != null)
            {
                SelectableEntityTypes.CollectionChanged += OnTypesChanged;
            }

            if (SelectableEntitySubTypes != null)
            {
                SelectableEntitySubTypes.CollectionChanged += OnTypesChanged;
            }
        }

        /// <summary>
        /// Unsubscribes to the available browser collections.
        /// </summary>
        private void UnsubscribeCollections()
        {
            // The handler removed here must be the same method group added in
            // SubscribeCollections. The collections cannot be replaced from outside because their
            // setters are private.
            if (EntityTypes != null)
            {
                EntityTypes.CollectionChanged -= OnTypesChanged;
            }

            if (SelectableEntityTypes != null)
            {
                SelectableEntityTypes.CollectionChanged -= OnTypesChanged;
            }

            if (SelectableEntitySubTypes != null)
            {
                SelectableEntitySubTypes.CollectionChanged -= OnTypesChanged;
            }
        }
    }
}
