/*
 * Builds the context menu that an entity browser shows, appending WPF items to a caller-supplied
 * list in a fixed order: custom and contextual items, an optional touch-mode "display content"
 * item, an optional sort submenu, an offline-entities toggle, and a refresh command. Initialize
 * must run first, because the menu-building methods read Workspace and Proxy. In the Compact
 * edition, administrators also get a single-entity toggle. Its click handler moves the entity
 * between the root partition and the SCCompactRestrictedPartition, then commits through the entity
 * manager.
 */
namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Interfaces.Services;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using MenuItem = System.Windows.Controls.MenuItem;

    /// <summary>
    /// Default implementation of <see cref="IEntityBrowserMenuProvider"/>.
    /// </summary>
    public class EntityBrowserDefaultMenuProvider : IEntityBrowserMenuProvider
    {
        #region Public Properties

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the provider with specified workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // Workspace and Proxy stay null until this runs, so AddMenuItems and
            // AddCustomMenuItems would throw on their first service or proxy access if called
            // before it.
            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Adds the menu items to the items collection.
        /// </summary>
        /// <param name="items">Items to add.</param>
        /// <param name="selectedEntities">The selected entities.</param>
        /// <param name="target">The associated target.</param>
        /// <param name="supportSorting">True to display sorting menu items.</param>
        /// <param name="addCustom">True to add custom menu items to the items.</param>
        public virtual void AddMenuItems(IList items, IList<Guid> selectedEntities, UIElement target, bool supportSorting, bool addCustom)
        {
            // Short-circuits, so custom items are not built at all when addCustom is false.
            bool customItemAdded = addCustom && AddCustomMenuItems(items, selectedEntities, target);

            // The separator depends on whether at least one custom item is visible, not merely
            // added, so hidden contextual items do not leave a dangling separator.
            if (customItemAdded)
            {
                Separator separator = new Separator { Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"] };
                items.Add(separator);
            }

            // FEATURE: Show in tile.
            IContent content = null;
            Guid entityGuid = Guid.Empty;

            ITileContentBuilderService tileContentService = Workspace.Services.Get<ITileContentBuilderService>();

            // Content is only built when the tile service exists and the target is an
            // EntityBrowser; otherwise content stays null and affects the touch item below.
            if (tileContentService != null)
            {
                EntityBrowser entityBrowser = target as EntityBrowser;

                if (entityBrowser != null)
                {
                    entityGuid = entityBrowser.SelectedEntity;

                    content = tileContentService.Build(entityBrowser.SelectedEntity);
                }
            }

            // Direct cast, so Settings must be a UiApplicationConfigurationBase here or an
            // InvalidCastException is thrown.
            if (((UiApplicationConfigurationBase)SecuritySuite.Settings).Presentation.UseTouchOptimization)
            {
                WorkspaceCommandMenuItem menuItem = new WorkspaceCommandMenuItem();
                menuItem.Initialize(Workspace);
                menuItem.Header = TLanguage.GetString(1242);
                menuItem.CommandId = WorkspaceCommands.DisplayContent;

                bool addSeparator = false;

                // Without built content the item is still added but carries no Parameter, and no
                // separator follows it.
                if (content != null)
                {
                    menuItem.Parameter = content;
                    addSeparator = true;
                }

                items.Add(menuItem);

                if (addSeparator)
                {
                    Separator separator = new Separator();
                    separator.Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"];
                    items.Add(separator);
                }
            }

            if (supportSorting)
            {
                MenuItem parent = new MenuItem();
                parent.Header = TLanguage.GetString(7838); // Sort by
                items.Add(parent);

                // Each sort option binds IsChecked two-way to the target's Sorting property
                // through a SortingConverter, with the option's EntityBrowserSorting value as
                // converter parameter, so the converter maps between that value and the check
                // state.
                Binding bindingName = new Binding();
                bindingName.Converter = new SortingConverter();
                bindingName.ConverterParameter = EntityBrowserSorting.Name;
                bindingName.Source = target;
                bindingName.Mode = BindingMode.TwoWay;
                bindingName.Path = new PropertyPath("Sorting");
                MenuItem itemName = new MenuItem();
                itemName.Header = TLanguage.GetString(159);
                itemName.IsCheckable = true;
                itemName.SetBinding(MenuItem.IsCheckedProperty, bindingName);
                parent.Items.Add(itemName);

                Binding bindingType = new Binding();
                bindingType.Converter = new SortingConverter();
                bindingType.ConverterParameter = EntityBrowserSorting.Type;
                bindingType.Source = target;
                bindingType.Mode = BindingMode.TwoWay;
                bindingType.Path = new PropertyPath("Sorting");

                MenuItem itemType = new MenuItem();
                itemType.Header = TLanguage.GetString(576);
                itemType.IsCheckable = true;
                itemType.SetBinding(MenuItem.IsCheckedProperty, bindingType);
                parent.Items.Add(itemType);
            }

            // The offline toggle and its separator are left out entirely in the Compact edition.
            if (!FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                MenuItem showOfflineEntities = new MenuItem();
                showOfflineEntities.Header = TLanguage.GetString(2481); // Show offline entities
                showOfflineEntities.IsCheckable = true;
                Binding binding = new Binding()
                {
                    Source = target,
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath(EntityBrowser.AreOfflineEntitiesShownProperty.Name)
                };
                showOfflineEntities.SetBinding(MenuItem.IsCheckedProperty, binding);

                // This one binding object is applied to both the toggle and the separator below,
                // so both collapse together when CanFilterOfflineEntities is false.
                Binding vibilityBinding = new Binding()
                {
                    Source = target,
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(EntityBrowser.CanFilterOfflineEntitiesProperty.Name),
                    Converter = new BooleanToVisibilityConverter()
                };
                showOfflineEntities.SetBinding(MenuItem.VisibilityProperty, vibilityBinding);

                items.Add(showOfflineEntities);

                Separator separator = new Separator();
                separator.Style = (Style)Application.Current.Resources["PianoGlassMenuSeparator"];
                separator.SetBinding(MenuItem.VisibilityProperty, vibilityBinding);

                items.Add(separator);
            }

            MenuItem refresh = new MenuItem();
            refresh.Header = TLanguage.GetString(1223);
            // Routing Refresh to the target makes the browser handle it even if keyboard focus is
            // elsewhere.
            refresh.Command = NavigationCommands.Refresh;
            refresh.CommandTarget = target;
            items.Add(refresh);
        }

        /// <summary>
        /// Adds the custom menu items to the items collection.
        /// </summary>
        /// <param name="items">Items to add.</param>
        /// <param name="selectedEntities">The selected entities.</param>
        /// <param name="target">The associated target.</param>
        public virtual bool AddCustomMenuItems(IList items, IList<Guid> selectedEntities, UIElement target)
        {
            // Returns true only when some added item is visible; AddMenuItems uses this to decide
            // on the separator.
            bool itemAdded = false;
            List<MenuItem> addedItems = new List<MenuItem>();
            var contextualActionService = Workspace.Services.Get<IContextualActionsService>();

            if (contextualActionService != null)
            {
                var context = new EntityBrowserContextualActionContext(target, selectedEntities);
                var menus = contextualActionService.BuildMenuItems(context);
                foreach (var menu in menus)
                {
                    items.Add(menu);
                    addedItems.Add(menu);
                    // Every contextual menu is added even if hidden; only visible ones set
                    // itemAdded.
                    itemAdded |= menu.Visibility == Visibility.Visible;
                }
            }

            // The whitelist item needs all three: an administrator, the Compact edition, and
            // exactly one selected entity. With two entities selected, for example, only the
            // contextual-action result is returned.
            if (!Proxy.IsAdministrator || !FeatureAvailabilityManager.IsSecurityCenterCompact || selectedEntities.Count != 1)
            {
                return itemAdded;
            }

            Guid entityGuid = selectedEntities[0];
            IBOEntity ent = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);

            // An unknown entity guid yields no whitelist item.
            if (ent is null)
            {
                return itemAdded;
            }

            var sysConfig = Proxy.EntityManager.GetEntity<IBOPartition>(Lantedor.Synergis.Common.Guids.RootPartition);
            var restrictedPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Lantedor.Synergis.Common.Guids.SCCompactRestrictedPartition);

            // Both partitions must load, since membership in each decides the check state.
            if (sysConfig is null || restrictedPartition is null)
            {
                return itemAdded;
            }

            bool restrictedGuid = sysConfig.Children.Contains(entityGuid);
            bool availableGuid = restrictedPartition.Children.Contains(entityGuid);

            // Checked only when the entity is not a child of the root partition but is a child of
            // the SCCompactRestrictedPartition. For example, an entity in both partitions shows
            // unchecked.
            bool isWhitelisted = !restrictedGuid && availableGuid;

            MenuItem itemType = new MenuItem();
            itemType.Header = TLanguage.GetString(12597); //Whitelisted
            // IsChecked is set once and not bound, so it reflects membership only at the moment
            // the menu is built.
            itemType.IsChecked = isWhitelisted;
            // The handler has no other way to find the entity, so the guid travels in Tag and is
            // unboxed on click.
            itemType.Tag = selectedEntities[0];
            // The item is not checkable, so clicking does not flip IsChecked; the handler changes
            // partition membership instead.
            itemType.Click += OnMenuCovertClick;
            items.Add(itemType);

            itemAdded |= itemType.Visibility == Visibility.Visible;

            return itemAdded;
        }

        private void OnMenuCovertClick(object sender, RoutedEventArgs e)
        {

            Guid entityGuid = (Guid)(((MenuItem)sender).Tag);
            // Membership is re-read at click time rather than taken from the menu's check state,
            // so the toggle follows the current datastore contents.
            var partition = Proxy.EntityManager.GetEntity<IBOPartition>(Lantedor.Synergis.Common.Guids.RootPartition);
            var cbreachPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Lantedor.Synergis.Common.Guids.SCCompactRestrictedPartition);

            if (partition is null || cbreachPartition is null)
            {
                return;
            }

            bool restrictedGuid = partition.Children.Contains(entityGuid);
            bool allowedGuid = cbreachPartition.Children.Contains(entityGuid);

            // Uses the same test as the menu's check state. Example: entity absent from root and
            // present in the restricted partition gives true, so it moves into root; any other
            // combination, including membership in both or neither, takes the else branch.
            bool moveToRestricted = !restrictedGuid & allowedGuid;

            if (moveToRestricted)
            {
                partition.AddChild(entityGuid);
                cbreachPartition.RemoveChild(entityGuid);
            }
            else
            {
                // The else branch runs RemoveChild and AddChild unconditionally, so an entity
                // found in neither partition ends up in the SCCompactRestrictedPartition.
                partition.RemoveChild(entityGuid);
                cbreachPartition.AddChild(entityGuid);
            }

            // Commits both membership changes together; nothing is saved when either partition
            // failed to load above.
            Proxy.EntityManager.UpdateDS();
        }
        #endregion
    }
}
