/*
 * Shows the configuration tab pages for one selected entity in a right-hand pane. Initialize
 * connects the control to a workspace, its datastore proxy, the configuration service and an
 * IConfigurationPage. After that, direct LoadConfig calls or the page's LoadConfiguration and
 * DisplayedEntityChanged events drive loading. LoadConfig resolves the requested id to a viewable
 * entity, gathers service and plugin pages sorted by priority, fills ConfigPages and picks a tab.
 * Tab selection then flows into the page's CurrentTabPage and from there into the WPF or WinForms
 * content host. The m_isLoadingPages and m_handleSelection flags stop selection handling while the
 * list is rebuilt or while the pane changes the selection itself.
 */
using Lantedor.IO;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Workspace.Options;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Interaction logic for RightPane.xaml
    /// </summary>
    public partial class RightPane : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Changing this value only makes the tab control remeasure, through
        /// OnPropertyCompactTabModeChanged; the default is false.
        /// </summary>
        public static readonly DependencyProperty CompactTabModeProperty =
            DependencyProperty.Register("CompactTabMode", typeof(bool), typeof(RightPane), new PropertyMetadata(false, OnPropertyCompactTabModeChanged));

        /// <summary>
        /// Defaults to true; LoadConfig sets it false when EndModifications refuses to end the
        /// pending changes.
        /// </summary>
        public static readonly DependencyProperty HasLoadConfigurationSuccessfullyProperty =
            DependencyProperty.Register("HasLoadConfigurationSuccessfully", typeof(bool), typeof(RightPane), new UIPropertyMetadata(true));

        /// <summary>
        /// Backs HasSufficientPrivileges. LoadConfig resets it to true on every call and sets it
        /// false when a non-empty entity yields no pages, unless that entity is a server that has
        /// none.
        /// </summary>
        public static readonly DependencyProperty IsContentRestrictedProperty =
            DependencyProperty.Register("HasSufficientPrivileges", typeof(bool), typeof(RightPane), new PropertyMetadata(true));

        /// <summary>
        /// Entity is read-only in the property system; only this key, used by the Entity setter,
        /// can change it.
        /// </summary>
        private static readonly DependencyPropertyKey EntityPropertyKey =
            DependencyProperty.RegisterReadOnly("Entity", typeof(Guid), typeof(RightPane), new PropertyMetadata());

        public static readonly DependencyProperty EntityProperty = EntityPropertyKey.DependencyProperty;

        /// <summary>
        /// Backing list exposed read-only through ConfigPages; it holds the pages of the currently
        /// loaded entity in priority order.
        /// </summary>
        private readonly ObservableCollection<IConfigurationTabPage> m_configPages = new ObservableCollection<IConfigurationTabPage>();
        /// <summary>
        /// Custom pages grouped by entity type; each one is disposed by
        /// DisposeEntityTypePluginPages during Dispose.
        /// </summary>
        private readonly Dictionary<EntityType, List<ICustomConfigPage>> m_dicEntityTypePluginPages = new Dictionary<EntityType, List<ICustomConfigPage>>();
        /// <summary>
        /// Presenters that wrap plugin-supplied pages for the current entity. InsertPluginPages
        /// rebuilds them on each gather, after DisposePlugins has unsubscribed and disposed the
        /// previous set.
        /// </summary>
        private readonly List<IConfigurationTabPage> m_pluginPages = new List<IConfigurationTabPage>();
        private IConfigurationService m_configurationService;
        private bool m_disposed;
        /// <summary>
        /// Custom icon id last used for the watermark. OnProxyEntityInvalidated compares against it
        /// to detect an icon change, and each load resets it to empty.
        /// </summary>
        private Guid m_customIcon;
        /// <summary>
        /// Resolved entity whose pages are shown. It can differ from the requested id, for example
        /// for door sides, devices, federated areas and agents.
        /// </summary>
        private IBOEntity m_entity;
        /// <summary>
        /// Key used to remember the default page and to choose task pages: either the resolved
        /// entity's type or the TaskCustomItem passed to LoadConfig.
        /// </summary>
        private Enum m_expandedType = EntityType.None;
        /// <summary>
        /// Identifier of the tab ShowSelectedTab should open. It comes from the service for
        /// m_expandedType, or from a sub-page that supports the requested sub-entity.
        /// </summary>
        private Guid m_guidDefaultPage = Guid.Empty;
        /// <summary>
        /// Cleared while OnTabControlSelectionChanged runs, so the selection changes that handler
        /// makes itself are not handled again.
        /// </summary>
        private bool m_handleSelection = true;
        /// <summary>
        /// True while the page list is rebuilt; selection events and ApplyCurrentPage do nothing
        /// during that time.
        /// </summary>
        private bool m_isLoadingPages;
        private IConfigurationPage m_page;

        public bool CompactTabMode
        {
            get { return (bool)GetValue(CompactTabModeProperty); }
            set { SetValue(CompactTabModeProperty, value); }
        }

        public ReadOnlyObservableCollection<IConfigurationTabPage> ConfigPages { get; }

        /// <summary>
        /// Guid of the resolved entity, or Guid.Empty when none resolved; the setter writes through
        /// the read-only key.
        /// </summary>
        public Guid Entity
        {
            get { return (Guid)GetValue(EntityProperty); }
            set { SetValue(EntityPropertyKey, value); }
        }

        public bool HasLoadConfigurationSuccessfully
        {
            get { return (bool)GetValue(HasLoadConfigurationSuccessfullyProperty); }
            set { SetValue(HasLoadConfigurationSuccessfullyProperty, value); }
        }

        public bool HasSufficientPrivileges
        {
            get { return (bool)GetValue(IsContentRestrictedProperty); }
            set { SetValue(IsContentRestrictedProperty, value); }
        }

        public IDatastoreProxy Proxy { get; private set; }

        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The read-only wrapper exists before InitializeComponent runs. When the compact feature
        /// flag is on, the watermark is collapsed.
        /// </summary>
        public RightPane()
        {
            ConfigPages = new ReadOnlyObservableCollection<IConfigurationTabPage>(m_configPages);
            InitializeComponent();
            FlowDirection = TLanguage.CultureFlowDirection;
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                m_watermark.Visibility = Visibility.Collapsed;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed teardown runs only on the first call. Pages are released back to the
        /// configuration service before the list is cleared, and then child controls, plugin
        /// presenters and per-type custom pages are disposed. Event unsubscription and clearing
        /// m_page follow.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Removes the diagnostic entries that LoadConfig adds under this key prefix.
                    GlogFile.ClearExtraInformationByKeyPrefix("PlatformRightPane_");
                    if (m_configurationService != null)
                    {
                        // Pairs with the AddRef made by the last load that filled the list.
                        m_configurationService.Release(m_configPages);
                    }
                    m_configPages.Clear();
                    m_tabControl.Dispose();
                    m_statusBar.Dispose();
                    if (m_wfhost != null)
                    {
                        m_wfhost.Dispose();
                        m_wfhost.Child = null;
                    }
                    DisposePlugins();
                    DisposeEntityTypePluginPages();
                }
            }
            UnsubscribePage();
            UnsubscribeProxy();
            UnsubscribeConfigToolService();
            m_page = null;
            m_disposed = true;
        }

        /// <summary>
        /// Static callback required by the property metadata; it forwards the change to the
        /// instance.
        /// </summary>
        private static void OnPropertyCompactTabModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RightPane rightPane = d as RightPane;
            if (rightPane != null)
            {
                rightPane.OnCompactTabModeChanged();
            }
        }

        private void OnCompactTabModeChanged()
        {
            m_tabControl.InvalidateMeasure();
        }

        /// <summary>
        /// Routes the newly current tab to a content host. A sub-page presenter's SpecificPage goes
        /// into the WPF host, and a WinForms control goes into the WinForms host, filling it on an
        /// opaque dark background. Anything else clears both hosts. IsActive then moves from the
        /// old page to the new one, and the new page's identifier is stored as the default for
        /// m_expandedType, which GetEntityPages reads back the next time that type loads.
        /// </summary>
        private void OnPageCurrentTabPageChanged(object sender, CurrentTabPageChangedEventArgs e)
        {
            if (m_page == null)
                return;

            IConfigurationTabPage oldPage = e.OldPage as IConfigurationTabPage;
            IConfigurationTabPage newPage = e.NewPage as IConfigurationTabPage;
            ConfigurationSubPagePresenter subPagePresenter = newPage as ConfigurationSubPagePresenter;
            bool isSubPage = subPagePresenter != null;
            // Tested on m_page.CurrentTabPage rather than on e.NewPage; the sub-page case is
            // checked first.
            bool isWinFormsPage = m_page.CurrentTabPage is System.Windows.Forms.Control;

            if (isSubPage)
            {
                m_host.Content = subPagePresenter.SpecificPage;
            }
            else if (isWinFormsPage)
            {
                System.Windows.Forms.Control control = m_page.CurrentTabPage as System.Windows.Forms.Control;
                if (control != null)
                {
                    control.Dock = System.Windows.Forms.DockStyle.Fill;
                    control.BackColor = System.Drawing.Color.FromArgb(255, 51, 51, 51);
                    m_wfhost.Child = control;
                    m_wfhost.InvalidateArrange();
                }
            }
            else
            {
                m_host.Content = null;
                m_wfhost.Child = null;
            }

            if (oldPage != null)
            {
                oldPage.IsActive = false;
            }
            if (newPage != null)
            {
                newPage.IsActive = true;
                m_configurationService.SetDefaultPage(m_expandedType, newPage.Identifier);
            }
        }

        /// <summary>
        /// Keeps the pane in step with the entity the page says it displays. When a load is
        /// refused, the pane's current Entity is pushed back to the page. A different id, or any id
        /// while the pane is hidden, goes through LoadConfig.
        /// </summary>
        private void OnPageDisplayedEntityChanged(object sender, EventArgs e)
        {
            if (m_page == null)
                return;

            Guid displayedEntity = m_page.DisplayedEntity;
            if (displayedEntity.CompareTo(Guid.Empty) == 0)
            {
                // An expanded task item with an empty displayed entity loads system configuration
                // under that task item.
                if (m_expandedType is TaskCustomItem && LoadConfig(Lantedor.Synergis.Common.Guids.SystemConfiguration, m_expandedType))
                {
                    HasLoadConfigurationSuccessfully = true;
                    return;
                }
                if (LoadConfig(displayedEntity))
                {
                    HasLoadConfigurationSuccessfully = false;
                    return;
                }
                m_page.DisplayEntity(Entity);
                return;
            }

            // Example: the page switches to entity B while the pane shows A. LoadConfig(B) reloads
            // the pane, but if B cannot be loaded because A's edits were not ended, the page is
            // told to show A again.
            if (displayedEntity != Entity || !IsVisible)
            {
                if (LoadConfig(displayedEntity))
                {
                    HasLoadConfigurationSuccessfully = true;
                    return;
                }
                m_page.DisplayEntity(Entity);
            }
        }

        /// <summary>
        /// Loads the entity carried by the event with no task item, so m_expandedType comes from
        /// the resolved entity.
        /// </summary>
        private void OnPageLoadConfiguration(object sender, LoadConfigurationEventArgs e)
        {
            LoadConfig(e.Entity);
        }

        /// <summary>
        /// Refreshes the watermark once if any update for the current entity reports one of these:
        /// a running-state change, a changed custom icon, a role status change, or a
        /// maintenance-mode change for an entity that supports it. Updates for other entities are
        /// ignored.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            bool updateWatermark = false;
            foreach (EventUpdateData update in e.Updates)
            {
                if (update.EntityGuid == Entity)
                {
                    if (update.ValidFlag.HasFlag(ValidFlags.RunningState))
                    {
                        updateWatermark = true;
                        break;
                    }
                    // An icon change counts only when the entity's current icon differs from the
                    // one stored by the last UpdateWatermark.
                    if (update.ValidFlag.HasFlag(ValidFlags.CustomIcon) && m_entity != null && m_entity.CustomIcon != m_customIcon)
                    {
                        updateWatermark = true;
                        break;
                    }
                    if (update.EntityType == EntityType.Role && update.ValidFlag.HasFlag(ValidFlags.Status))
                    {
                        updateWatermark = true;
                        break;
                    }
                    if (m_entity.SupportsMaintenanceMode && update.ValidFlag.HasFlag(ValidFlags.MaintenanceMode))
                    {
                        updateWatermark = true;
                        break;
                    }
                }
            }
            if (updateWatermark)
            {
                UpdateWatermark();
            }
        }

        /// <summary>
        /// After log off, the page's current tab is detached and the pane forgets its entity and
        /// its pages.
        /// </summary>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            if (m_page != null)
            {
                m_page.CurrentTabPage = null;
            }
            Entity = Guid.Empty;
            m_configPages.Clear();
        }

        /// <summary>
        /// Only the clean-to-dirty transition marks the page dirty and re-evaluates Commit and
        /// Rollback, so repeated change events do nothing further.
        /// </summary>
        private void OnTabConfigurationChanged(object sender, EventArgs e)
        {
            if (m_page == null)
                return;

            if (!m_page.IsConfigurationDirty)
            {
                m_page.IsConfigurationDirty = true;
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Commit, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Rollback, null);
            }
        }

        /// <summary>
        /// Mirror of OnTabConfigurationChanged for the dirty-to-clean transition.
        /// </summary>
        private void OnTabConfigurationUnChanged(object sender, EventArgs e)
        {
            if (m_page == null)
                return;

            if (m_page.IsConfigurationDirty)
            {
                m_page.IsConfigurationDirty = false;
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Commit, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Rollback, null);
            }
        }

        /// <summary>
        /// Ignored during page reloads and while this handler is changing the selection itself.
        /// </summary>
        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_isLoadingPages || !m_handleSelection)
                return;

            m_handleSelection = false;
            try
            {
                // A null or false from EndModifications means the current tab may not be left, so
                // the previously selected item is restored on the toolbar that raised the event.
                if (m_page != null && !m_page.EndModifications().GetValueOrDefault())
                {
                    SegmentToolbar toolbar = (SegmentToolbar)sender;
                    toolbar.SelectedItem = e.RemovedItems[0];
                    if (toolbar.Focusable)
                    {
                        toolbar.Focus();
                    }
                }
                else if (e.AddedItems.Count == 1 && e.AddedItems[0] != m_tabControl.SelectedItem)
                {
                    // Copies a single newly chosen item onto the tab control when the event came
                    // from a selector whose selection differs from it.
                    m_tabControl.SelectedItem = e.AddedItems[0];
                }
                // Runs in both branches, so the page's CurrentTabPage follows whatever ended up
                // selected.
                ApplyCurrentPage();
            }
            finally
            {
                // Restored in finally so that an exception does not leave selection handling
                // switched off.
                m_handleSelection = true;
            }
        }

        private void OnTabPreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_tabControl.Focus();
        }

        /// <summary>
        /// Must be called before LoadConfig. Without it, Proxy and m_page are null and every
        /// LoadConfig returns false. A null page is accepted, but then only the proxy and service
        /// events are wired.
        /// </summary>
        public void Initialize(IWorkspace workspace, IConfigurationPage page)
        {
            if (workspace == null)
                throw new ArgumentNullException();

            Workspace = workspace;
            Proxy = workspace.Proxy;
            m_page = page;
            m_statusBar.Initialize(workspace);
            // The same service instance serves page lookup, default-page memory, AddRef/Release
            // pairing and dirty notifications.
            m_configurationService = Workspace.Services.Get<IConfigurationService>();
            SubscribePage();
            SubscribeProxy();
            SubscribeConfigToolService();
        }

        public bool LoadConfig(Guid desiredEntityId)
        {
            return LoadConfig(desiredEntityId, EntityType.None);
        }

        public bool LoadConfig(Guid desiredEntityId, Enum @enum)
        {
            if (Proxy == null)
                return false;

            Guid subEntityId = Guid.Empty;
            IBOAgent agent = Proxy.EntityManager.GetEntity<IBOAgent>(desiredEntityId);
            if (agent != null)
            {
                subEntityId = agent.EntityGuid;
                desiredEntityId = agent.RoleId;
            }
            return LoadConfig(desiredEntityId, @enum, subEntityId);
        }

        /// <summary>
        /// Resolves, gathers and shows the pages for one entity. It returns false only when no page
        /// is set or pending modifications could not be ended; a null or unviewable entity still
        /// returns true with an empty pane.
        /// </summary>
        public bool LoadConfig(Guid desiredEntityId, Enum @enum, Guid subEntityId)
        {
            if (m_page == null)
                return false;

            HasSufficientPrivileges = true;
            m_customIcon = Guid.Empty;

            // Pending edits must be ended before switching; null counts as a refusal.
            bool? endModifications = m_page.EndModifications();
            if (!endModifications.GetValueOrDefault())
            {
                HasLoadConfigurationSuccessfully = false;
                return false;
            }

            // A TaskCustomItem loads system configuration. m_expandedType is assigned after
            // GetViewableEntity because that call overwrites it with the entity type.
            if (@enum is TaskCustomItem)
            {
                m_entity = GetViewableEntity(Lantedor.Synergis.Common.Guids.SystemConfiguration);
                m_expandedType = @enum;
            }
            else
            {
                m_entity = GetViewableEntity(desiredEntityId);
            }

            Guid entityGuid = Guid.Empty;
            if (m_entity != null)
            {
                entityGuid = m_entity.EntityGuid;
            }
            Entity = entityGuid;

            // Records the last shown entity in the diagnostic options when that option set exists.
            IOptionsExtension diagnosticOptions = Workspace.Options["Diagnostic"];
            if (diagnosticOptions != null)
            {
                diagnosticOptions["LastEntityDisplayed"] = Entity;
            }

            if (m_entity != null)
            {
                GlogFile.AddExtraInformation("PlatformRightPane_LastSelectedEntity", "Last selected entity", m_entity.DebugDisplay.ToString(), "UI");
            }

            // The app-starting cursor overrides the mouse during the reload, and finally assigns
            // this control's Cursor back to the override.
            Cursor previousCursor = this.Cursor;
            try
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                // Releases the previous pages before new ones are gathered; AddRef later applies
                // to the new set.
                m_configurationService.Release(m_configPages);
                IList<IConfigurationTabPage> pages = GetEntityPages(m_entity);
                // Set after GetEntityPages, whose finally resets the flag, and held until the
                // outer finally so that clearing and refilling the list triggers no selection
                // handling.
                m_isLoadingPages = true;

                if (m_configPages.Count > 0)
                {
                    // Old pages are detached from their entity, and the page's current tab is
                    // cleared, before the list is emptied.
                    foreach (IConfigurationTabPage configPage in m_configPages.ToList())
                    {
                        configPage.Entity = null;
                    }
                    m_page.CurrentTabPage = null;
                }
                m_configPages.Clear();

                if (pages != null)
                {
                    if (pages.Any())
                    {
                        foreach (IConfigurationTabPage page in pages)
                        {
                            try
                            {
                                // If assigning a page's entity leaves Entity different from
                                // entityGuid, this call returns true at once without filling the
                                // list. A page whose setter throws is traced and is still added
                                // below.
                                page.Entity = m_entity;
                                if (Entity == entityGuid)
                                    continue;

                                HasLoadConfigurationSuccessfully = true;
                                return true;
                            }
                            catch (Exception ex)
                            {
                                ApplicationDiagnostic.Trace(string.Format("Error occured while initializing page {0}", page), ex);
                            }
                        }

                        foreach (IConfigurationTabPage page in pages)
                        {
                            m_configPages.Add(page);
                        }

                        // The first sub-page that supports the sub-entity becomes the default tab
                        // and receives that entity.
                        if (subEntityId != Guid.Empty)
                        {
                            foreach (IConfigurationTabPage configPage in m_configPages)
                            {
                                ISubConfigurationTabPage subPage = configPage as ISubConfigurationTabPage;
                                if (subPage != null && subPage.IsSubEntitySupported(subEntityId))
                                {
                                    m_guidDefaultPage = subPage.Identifier;
                                    subPage.SubEntity = Proxy.EntityManager.GetEntity<IBOEntity>(subEntityId);
                                    break;
                                }
                            }
                        }

                        m_configurationService.AddRef(m_configPages);
                    }

                    // Example: a server with zero pages keeps HasSufficientPrivileges true. Any
                    // other non-empty entity with zero pages, such as one the user may not view,
                    // sets it false.
                    bool isServerWithoutPages = m_entity != null && m_entity.Type == EntityType.Server && !pages.Any();
                    if (m_configPages.Count == 0 && Entity != Guid.Empty && !isServerWithoutPages)
                    {
                        HasSufficientPrivileges = false;
                    }
                }
            }
            finally
            {
                m_isLoadingPages = false;
                Mouse.OverrideCursor = previousCursor;
            }

            // After loading, the status bar, tab strip visibility, selected tab and watermark all
            // follow the new entity.
            m_statusBar.LoadEntity(m_entity);
            // The tab strip is hidden only for system configuration with at most one page.
            m_tabSet.Visibility = m_entity is IBOSystemConfiguration && m_configPages.Count <= 1 ? Visibility.Collapsed : Visibility.Visible;
            ShowSelectedTab();
            UpdateWatermark();
            HasLoadConfigurationSuccessfully = true;
            return true;
        }

        /// <summary>
        /// Each virtual subscribe helper has an unsubscribe twin that removes the same handlers;
        /// both do nothing when their source is null.
        /// </summary>
        protected virtual void SubscribePage()
        {
            if (m_page != null)
            {
                m_page.CurrentTabPageChanged += OnPageCurrentTabPageChanged;
                m_page.LoadConfiguration += OnPageLoadConfiguration;
                m_page.DisplayedEntityChanged += OnPageDisplayedEntityChanged;
            }
        }

        protected virtual void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff += OnProxyLoggedOff;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        protected virtual void UnsubscribePage()
        {
            if (m_page != null)
            {
                m_page.CurrentTabPageChanged -= OnPageCurrentTabPageChanged;
                m_page.LoadConfiguration -= OnPageLoadConfiguration;
                m_page.DisplayedEntityChanged -= OnPageDisplayedEntityChanged;
            }
        }

        protected virtual void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff -= OnProxyLoggedOff;
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Skipped while pages are rebuilt, so the page never sees a half-filled selection.
        /// </summary>
        private void ApplyCurrentPage()
        {
            if (m_isLoadingPages)
                return;

            if (m_page != null)
            {
                m_page.CurrentTabPage = m_tabControl.SelectedItem;
            }
        }

        /// <summary>
        /// Disposes every per-type custom page and empties the map.
        /// </summary>
        private void DisposeEntityTypePluginPages()
        {
            foreach (List<ICustomConfigPage> pluginPages in m_dicEntityTypePluginPages.Values)
            {
                foreach (ICustomConfigPage pluginPage in pluginPages)
                {
                    pluginPage.Dispose();
                }
            }
            m_dicEntityTypePluginPages.Clear();
        }

        /// <summary>
        /// Each presenter is unsubscribed from the service before it is disposed; the list is then
        /// emptied so a second call does nothing.
        /// </summary>
        private void DisposePlugins()
        {
            foreach (IConfigurationTabPage pluginPage in m_pluginPages)
            {
                if (m_configurationService != null)
                {
                    m_configurationService.UnsubscribePage(pluginPage);
                }
                pluginPage.Dispose();
            }
            m_pluginPages.Clear();
        }

        /// <summary>
        /// Returns an empty list for a null entity or when the user lacks View privilege.
        /// Otherwise, service pages for the task item or the entity id come first and plugin
        /// presenters are inserted among them. Nulls are then dropped and the result is sorted by
        /// Priority; OrderBy is stable, so equal priorities keep insertion order. Errors are shown
        /// in a message box and the pages gathered so far are still returned.
        /// </summary>
        private IList<IConfigurationTabPage> GetEntityPages(IBOEntity entity)
        {
            List<IConfigurationTabPage> pages = new List<IConfigurationTabPage>();
            if (entity != null)
            {
                // Default remembered for this type by OnPageCurrentTabPageChanged.
                m_guidDefaultPage = m_configurationService.GetDefaultPage(m_expandedType);
                try
                {
                    if (Workspace.Privileges.HasPrivilege(entity.EntityGuid, EntityAccessLevel.View))
                    {
                        try
                        {
                            m_isLoadingPages = true;
                            IList<IConfigurationTabPage> servicePages;
                            if (m_expandedType is TaskCustomItem)
                            {
                                servicePages = m_configurationService.GetPages((TaskCustomItem)m_expandedType);
                            }
                            else
                            {
                                servicePages = m_configurationService.GetPages(entity.EntityGuid);
                            }

                            if (servicePages != null)
                            {
                                foreach (IConfigurationTabPage page in servicePages)
                                {
                                    pages.Add(page);
                                }
                            }
                            InsertPluginPages(entity, ref pages);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            m_isLoadingPages = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    EmoMessageBox.ShowException(ex);
                }
            }
            return pages.Where(page => page != null).OrderBy(page => page.Priority).ToList();
        }

        /// <summary>
        /// Maps the requested id to the entity whose configuration is shown. A door-side access
        /// point maps to its parent group and a device to its physical parent. A
        /// federated-directory area maps to its owners' master role, unless any hierarchical parent
        /// is also federated, which gives null. m_expandedType becomes the result's type, or None.
        /// </summary>
        private IBOEntity GetViewableEntity(Guid guidEntity)
        {
            m_expandedType = EntityType.None;
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity, true);
            if (entity != null)
            {
                if (entity.Type == EntityType.AccessPoint)
                {
                    IBOAccessPoint accessPoint = entity as IBOAccessPoint;
                    if (accessPoint != null && accessPoint.AccessPointType == AccessPointType.DoorSide)
                    {
                        Guid parentGroup = accessPoint.GetParentAPG();
                        entity = Proxy.EntityManager.GetEntity<IBOEntity>(parentGroup);
                    }
                }

                if (entity != null && entity.Type == EntityType.Device)
                {
                    IBODevice device = entity as IBODevice;
                    if (device != null)
                    {
                        Guid physicalParent = device.PhysicalParent;
                        entity = Proxy.EntityManager.GetEntity<IBOEntity>(physicalParent);
                    }
                }
                else if (entity != null && entity.Type == EntityType.Area)
                {
                    IBOArea area = entity as IBOArea;
                    if (area != null && area.IsFederatedDirectory)
                    {
                        entity = Proxy.EntityManager.GetEntity<IBOEntity>(area.Owners.MasterRole);
                        if (entity != null)
                        {
                            foreach (Guid parent in area.HierarchicalParents)
                            {
                                IBOArea parentArea = Proxy.EntityManager.GetEntity<IBOArea>(parent);
                                if (parentArea != null && parentArea.IsFederatedDirectory)
                                {
                                    entity = null;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (entity != null)
            {
                m_expandedType = entity.Type;
            }
            return entity;
        }

        /// <summary>
        /// Rebuilds the plugin presenters for the entity. Each additional page gets a presenter
        /// that is initialized with the workspace, tracked for disposal and subscribed to the
        /// service. Insert positions start at 1 and advance, capped at the list length. With
        /// service pages S0, S1, S2 and plugins P0, P1, the list becomes S0, P0, P1, S1, S2; with
        /// no service pages, P0 goes to 0 and P1 to 1. GetEntityPages then reorders the list by
        /// Priority.
        /// </summary>
        private void InsertPluginPages(IBOEntity boEntity, ref List<IConfigurationTabPage> pages)
        {
            DisposePlugins();
            int index = 1;
            IConfigurationService configurationService = Workspace.Services.Get<IConfigurationService>();
            if (configurationService != null)
            {
                IList<IEntityConfigurationPage> additionalPages = configurationService.AddAdditionnalConfigurationPages(boEntity, Workspace);
                if (additionalPages != null && additionalPages.Count > 0)
                {
                    foreach (IEntityConfigurationPage additionalPage in additionalPages)
                    {
                        PluginContainerPagePresenter presenter = new PluginContainerPagePresenter();
                        presenter.Initialize(Workspace);
                        m_pluginPages.Add(presenter);
                        m_configurationService.SubscribePage(presenter);
                        presenter.SetContent(additionalPage);
                        pages.Insert(Math.Min(index++, pages.Count), presenter);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the tab to show: the default page if its tab is visible, otherwise the first
        /// visible page still active from before. Every page is then deactivated. The chosen page
        /// is reactivated and selected, or applied directly when it is already selected, since no
        /// selection event would fire. With no choice, the current selection is reactivated, or the
        /// first page is selected, or the page's current tab is cleared.
        /// </summary>
        private void ShowSelectedTab()
        {
            IConfigurationTabPage selectedPage = null;
            foreach (IConfigurationTabPage page in m_tabControl.Items)
            {
                if (m_guidDefaultPage.Equals(page.Identifier))
                {
                    if (page.IsTabVisible)
                    {
                        selectedPage = page;
                    }
                    break;
                }
            }

            foreach (IConfigurationTabPage page in m_tabControl.Items)
            {
                if (page.IsTabVisible && selectedPage == null && page.IsActive)
                {
                    selectedPage = page;
                }
                page.IsActive = false;
            }

            if (selectedPage != null)
            {
                selectedPage.ForceReactivation();
                if (m_tabControl.SelectedItem == selectedPage)
                {
                    ApplyCurrentPage();
                    return;
                }
                m_tabControl.SelectedItem = selectedPage;
                return;
            }

            if (m_tabControl.SelectedItem != null)
            {
                IConfigurationTabPage currentPage = m_tabControl.SelectedItem as IConfigurationTabPage;
                if (currentPage != null)
                {
                    currentPage.ForceReactivation();
                    ApplyCurrentPage();
                }
            }
            else
            {
                // && binds tighter than ||, so the first page is chosen when a task item has
                // exactly one page, or when a page is set and any page exists.
                bool selectFirstPage = m_expandedType is TaskCustomItem && m_configPages.Count == 1 || m_page != null && m_configPages.Count > 0;
                if (selectFirstPage)
                {
                    m_tabControl.SelectedItem = m_configPages[0];
                    return;
                }
                if (m_page != null)
                {
                    m_page.CurrentTabPage = null;
                }
            }
        }

        /// <summary>
        /// Routes the service's changed and unchanged notifications to the handlers that flip the
        /// dirty flag and invalidate Commit and Rollback.
        /// </summary>
        private void SubscribeConfigToolService()
        {
            if (m_configurationService != null)
            {
                m_configurationService.ConfigurationChanged += OnTabConfigurationChanged;
                m_configurationService.ConfigurationUnchanged += OnTabConfigurationUnChanged;
            }
        }

        private void UnsubscribeConfigToolService()
        {
            if (m_configurationService != null)
            {
                m_configurationService.ConfigurationChanged -= OnTabConfigurationChanged;
                m_configurationService.ConfigurationUnchanged -= OnTabConfigurationUnChanged;
            }
        }

        /// <summary>
        /// Stores the entity's icon for later comparison and reloads the large watermark image for
        /// Entity, even when Entity is empty.
        /// </summary>
        private void UpdateWatermark()
        {
            if (m_entity != null)
            {
                m_customIcon = m_entity.CustomIcon;
            }
            m_watermark.Source = EntityImage.GetLargeImage(Proxy, Entity, true);
        }
    }
}
