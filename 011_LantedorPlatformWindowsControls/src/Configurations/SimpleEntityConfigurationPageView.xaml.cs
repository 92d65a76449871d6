/*
 * A WPF control that shows the configuration pages of one entity as sections in a segment toolbar
 * (m_segment) and a scroll viewer that are kept in step with each other. Initialize must run
 * first: it stores the workspace and proxy, registers the commit and rollback handlers, fetches
 * the configuration service and subscribes to proxy, service and Loaded events. LoadConfig then
 * resolves which entity to show (GetViewableEntity), gathers its pages plus plugin pages
 * (GetEntityPages, InsertPluginPages), refills m_configPages, picks a tab (ShowSelectedTab) and
 * binds name and description. Pages reporting changes are collected in m_modifiedTabPages, which
 * the Apply and Undo buttons commit or roll back. The m_isLoadingPages, m_isScrolling and
 * m_handleSelection flags stop the selection and scroll handlers from acting during loads or on
 * changes they caused themselves.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Commands;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Interaction logic for SimpleEntityConfigurationPageView.xaml
    /// </summary>
    public partial class SimpleEntityConfigurationPageView : UserControl
    {
        #region Fields

        #region Private

        /// <summary>
        /// Backing list for ConfigPages. LoadConfig refills it on every load, and logoff and
        /// Dispose empty it. It is handed to the configuration service's Release and AddRef as a
        /// whole.
        /// </summary>
        private readonly ObservableCollection<IConfigurationTabPage> m_configPages = new ObservableCollection<IConfigurationTabPage>();
        private IConfigurationService m_configurationService;
        private bool m_disposed;
        /// <summary>
        /// Lists of custom pages keyed by entity type. DisposeEntityTypePluginPages disposes every
        /// page in every list and then empties the dictionary.
        /// </summary>
        private readonly Dictionary<EntityType, List<ICustomConfigPage>> m_dicEntityTypePluginPages = new Dictionary<EntityType, List<ICustomConfigPage>>();
        private IBOEntity m_entity;
        /// <summary>
        /// Holds either an EntityType or a TaskCustomItem. GetViewableEntity sets it to the
        /// resolved entity's type, or Undefined when nothing resolves, and LoadConfig then
        /// overwrites it with a TaskCustomItem. It picks the GetPages overload, the default page
        /// and the single-page fallback in ShowSelectedTab.
        /// </summary>
        private Enum m_expandedType = EntityType.Undefined;
        /// <summary>
        /// Identifier of the page ShowSelectedTab tries first. It comes from the configuration
        /// service's GetDefaultPage and is replaced by the first page that supports a requested
        /// sub-entity.
        /// </summary>
        private Guid m_guidDefaultPage = Guid.Empty;
        /// <summary>
        /// Re-entrancy guard for OnTabControlSelectionChanged. It is false only while that handler
        /// runs.
        /// </summary>
        private bool m_handleSelection = true;
        /// <summary>
        /// True while pages are gathered and assigned. While it is set, both the selection handler
        /// and ApplyCurrentPage do nothing, so half-built page lists never become CurrentTabPage.
        /// </summary>
        private bool m_isLoadingPages;
        /// <summary>
        /// True while a selection change comes from scrolling, or while a scroll animation started
        /// by a selection runs. Each of the two handlers checks it, so scrolling and selecting do
        /// not retrigger each other.
        /// </summary>
        private bool m_isScrolling;
        /// <summary>
        /// Plugin presenters created by InsertPluginPages. This view disposes them in
        /// DisposePlugins.
        /// </summary>
        private readonly List<IConfigurationTabPage> m_pluginPages = new List<IConfigurationTabPage>();
        /// <summary>
        /// Pages that raised ConfigurationChanged while selected, each kept once. Commit and
        /// rollback walk this list and then empty it.
        /// </summary>
        private List<IConfigurationTabPage> m_modifiedTabPages = new List<IConfigurationTabPage>();
        /// <summary>
        /// Keeps the handlers added through AddCommandHandler. ExecuteCommand runs workspace
        /// commands through it.
        /// </summary>
        private readonly CommandThunkHelper m_commandThunkHelper = new CommandThunkHelper();

        #endregion

        #endregion

        #region Dependency Properties

        /// <summary>
        /// A change only reaches OnCompactTabModeChanged, which has no body.
        /// </summary>
        public static readonly DependencyProperty CompactTabModeProperty =
            DependencyProperty.Register("CompactTabMode", typeof(bool), typeof(SimpleEntityConfigurationPageView), new PropertyMetadata(false, OnPropertyCompactTabModeChanged));

        /// <summary>
        /// Set to the selected segment item by ApplyCurrentPage. It is cleared before pages are
        /// replaced and on logoff.
        /// </summary>
        public static readonly DependencyProperty CurrentTabPageProperty =
            DependencyProperty.Register("CurrentTabPage", typeof(object), typeof(SimpleEntityConfigurationPageView), new PropertyMetadata(null, OnCurrentTabPageChanged));

        public static readonly DependencyProperty EntityDescriptionProperty =
            DependencyProperty.Register("EntityDescription", typeof(string), typeof(SimpleEntityConfigurationPageView), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty EntityNameProperty =
            DependencyProperty.Register("EntityName", typeof(string), typeof(SimpleEntityConfigurationPageView), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Starts as true, and every path in LoadConfig that returns true sets it to true again.
        /// </summary>
        public static readonly DependencyProperty HasLoadConfigurationSuccessfullyProperty =
            DependencyProperty.Register("HasLoadConfigurationSuccessfully", typeof(bool), typeof(SimpleEntityConfigurationPageView), new UIPropertyMetadata(true));

        /// <summary>
        /// Registered under the name HasSufficientPrivileges to match its CLR wrapper. LoadConfig
        /// resets it to true and sets it to false when a real, non-plugin entity ends up with no
        /// pages.
        /// </summary>
        public static readonly DependencyProperty IsContentRestrictedProperty =
            DependencyProperty.Register("HasSufficientPrivileges", typeof(bool), typeof(SimpleEntityConfigurationPageView), new PropertyMetadata(true));

        /// <summary>
        /// Read-only key, so the dependency property can only be written from this class through
        /// the Entity setter.
        /// </summary>
        private static readonly DependencyPropertyKey EntityPropertyKey =
            DependencyProperty.RegisterReadOnly("Entity", typeof(Guid), typeof(SimpleEntityConfigurationPageView), new PropertyMetadata());

        public static readonly DependencyProperty EntityProperty = EntityPropertyKey.DependencyProperty;

        #endregion

        #region Properties

        public bool CompactTabMode
        {
            get { return (bool)GetValue(CompactTabModeProperty); }
            set { SetValue(CompactTabModeProperty, value); }
        }

        public object CurrentTabPage
        {
            get { return GetValue(CurrentTabPageProperty); }
            set { SetValue(CurrentTabPageProperty, value); }
        }

        /// <summary>
        /// Read-only view over m_configPages, created in the constructor.
        /// </summary>
        public ReadOnlyObservableCollection<IConfigurationTabPage> ConfigPages { get; }

        /// <summary>
        /// Guid of the entity currently shown, or Guid.Empty when none could be resolved or after
        /// logoff.
        /// </summary>
        public Guid Entity
        {
            get { return (Guid)GetValue(EntityProperty); }
            set { SetValue(EntityPropertyKey, value); }
        }

        public string EntityDescription
        {
            get { return (string)GetValue(EntityDescriptionProperty); }
            set { SetValue(EntityDescriptionProperty, value); }
        }

        public string EntityName
        {
            get { return (string)GetValue(EntityNameProperty); }
            set { SetValue(EntityNameProperty, value); }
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

        /// <summary>
        /// Proxy and Workspace are null until Initialize runs. LoadConfig returns false while Proxy
        /// is null.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        public IWorkspace Workspace { get; private set; }

        #endregion

        public SimpleEntityConfigurationPageView()
        {
            // The wrapper is built before InitializeComponent so ConfigPages is already non-null
            // while the XAML is being constructed.
            ConfigPages = new ReadOnlyObservableCollection<IConfigurationTabPage>(m_configPages);

            InitializeComponent();

            FlowDirection = TLanguage.CultureFlowDirection;

            // The watermark image is hidden when the compact feature is available.
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
                m_watermark.Visibility = Visibility.Collapsed;
        }

        #region IDispose Members

        public void Dispose()
        {
            // Runs the full cleanup path of Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // Owned resources are released only on the first call with disposing true. The
            // unsubscriptions below sit outside this check, so they run on every call.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Release gets the pages before the list is cleared, so the service is handed
                    // the pages this view still holds.
                    if (m_configurationService != null)
                        m_configurationService.Release(m_configPages);

                    m_configPages.Clear();

                    m_statusBar.Dispose();

                    DisposePlugins();
                    DisposeEntityTypePluginPages();
                }
            }

            UnsubscribeLoaded();
            UnsubscribeScrollViewer();
            UnsubscribeProxy();
            UnsubscribeConfigToolService();

            m_disposed = true;
        }

        #endregion

        #region Events

        public event EventHandler Closed;

        private void OnBtnUndoClick(object sender, RoutedEventArgs e)
        {
            // Rollback goes through the registered handler and then Closed is raised. Closed fires
            // even when ExecuteCommand skips the command because there is no workspace proxy.
            ExecuteCommand(WorkspaceCommands.Rollback);
            FireClosed();
        }

        private void OnBtnApplyClick(object sender, RoutedEventArgs e)
        {
            // Same as Undo, but runs Commit before raising Closed.
            ExecuteCommand(WorkspaceCommands.Commit);
            FireClosed();
        }

        private static void OnCurrentTabPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static property callback forwarded to the instance method.
            if (d is SimpleEntityConfigurationPageView simpleEntityConfigurationPageView)
                simpleEntityConfigurationPageView.OnPageCurrentTabPageChanged(d, new CurrentTabPageChangedEventArgs(e.OldValue, e.NewValue));
        }

        private static void OnPropertyCompactTabModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SimpleEntityConfigurationPageView simpleEntityConfigurationPageView)
                simpleEntityConfigurationPageView.OnCompactTabModeChanged();
        }

        private void OnCompactTabModeChanged()
        {
            // No need for the moment
        }

        private void OnPageCurrentTabPageChanged(object sender, CurrentTabPageChangedEventArgs e)
        {
        }

        private void OnPageLoadConfiguration(object sender, LoadConfigurationEventArgs e)
        {
            // Reloads through the single-argument LoadConfig, so an agent id in the event
            // arguments is still redirected to its role.
            LoadConfig(e.Entity);
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Scans the updates for the shown entity and stops at the first match. The watermark
            // is redrawn on a Nodes change, or on a Name change of a device.
            bool invalidate = false;
            foreach (EventUpdateData updateData in e.Updates)
            {
                if (updateData.EntityGuid == Entity)
                {
                    if (updateData.ValidFlag.HasFlag(ValidFlags.Nodes))
                    {
                        invalidate = true;
                        break;
                    }

                    // If the parent AP of a device has been re-drawn
                    // it is probably a one of many occurence which triggered a "ValidFlags.Nodes"
                    // for the parent and not any children.
                    if (updateData.EntityType == EntityType.Device &&
                        updateData.ValidFlag.HasFlag(ValidFlags.Name))
                    {
                        invalidate = true;
                        break;
                    }
                }
            }
            if (invalidate)
                UpdateWatermark();
        }

        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            // Clears the selection, the entity and the page list so nothing from the old session
            // stays visible.
            CurrentTabPage = null;
            Entity = Guid.Empty;
            m_configPages.Clear();
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Skipped while the scroll comes from a tab selection, or while this handler is itself
            // changing the selection.
            if (m_isScrolling) return;

            m_scrollViewer.UpdateInternalVerticalOffset();

            // Finds the section under the current offset. The guard flag stays set around the
            // SelectedIndex assignment, so OnTabsListBoxSelectionChanged, which runs synchronously
            // from it, does not scroll back. A result of -1 clears the selection.
            int firstVisibleSection = GetFirstVisibleSection();
            if (m_segment.SelectedIndex != firstVisibleSection)
            {
                m_isScrolling = true;
                m_segment.SelectedIndex = firstVisibleSection;
                m_isScrolling = false;
            }
        }

        /// <summary>
        /// Sums the heights of every section before sectionIndex. Items that are not
        /// ConfigurationSubPagePresenter add nothing. For example, with heights 300, 200 and 400,
        /// section 2 starts at 500.
        /// </summary>
        private double GetSectionScrollOffset(int sectionIndex)
        {
            double offset = 0;
            for (int i = 0; i < sectionIndex; i++)
            {
                if (m_segment.Items[i] is ConfigurationSubPagePresenter configPage)
                {
                    offset += GetSectionFullHeight(configPage.SpecificPage);
                }
            }
            return offset;
        }

        private int GetFirstVisibleSection()
        {
            // Returns the first section whose range [offset, offset + height) holds the vertical
            // offset. Each step recomputes its offset from the start. With heights 300 and 200 and
            // an offset of 350, section 0 covers [0,300) and section 1 covers [300,500), so 1 is
            // returned. Zero-height sections never match.
            for (int i = 0; i < m_segment.Items.Count; i++)
            {
                if (m_segment.Items[i] is ConfigurationSubPagePresenter configPage)
                {
                    double sectionOffset = GetSectionScrollOffset(i);
                    double sectionHeight = GetSectionFullHeight(configPage.SpecificPage);

                    if (m_scrollViewer.VerticalOffset >= sectionOffset &&
                        m_scrollViewer.VerticalOffset < sectionOffset + sectionHeight)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        private double GetSectionFullHeight(FrameworkElement element)
        {
            // Walks visual parents upward, starting with the element's own parent, to the first
            // FrameworkElement named "itemBody" and returns its ActualHeight. The walk ends with 0
            // on a null element, when no such ancestor exists, or when a parent is not a
            // FrameworkElement.
            while (element != null)
            {
                element = VisualTreeHelper.GetParent(element) as FrameworkElement;
                if (element != null && element.Name.Equals("itemBody"))
                {
                    return element.ActualHeight;
                }
            }
                       return 0;
        }

        private void OnTabConfigurationChanged(object sender, EventArgs e)
        {
            // Makes the workspace re-evaluate Commit and Rollback. The page recorded is the one
            // selected in m_segment, not the sender, and it is added only once.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Commit);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Rollback);

            if (m_segment.SelectedItem is IConfigurationTabPage configTabPage && !m_modifiedTabPages.Contains(configTabPage))
                m_modifiedTabPages.Add(configTabPage);
        }

        private void OnTabConfigurationUnChanged(object sender, EventArgs e)
        {
            // Only re-evaluates the commands. Pages already recorded stay in m_modifiedTabPages.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Commit);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.Rollback);
        }

        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored during loading and while a previous selection change is still being handled.
            // The finally block puts the guard back even if applying the page throws.
            if (m_isLoadingPages) return;
            if (!m_handleSelection) return;
            m_handleSelection = false;
            try
            {
                // Cast assumes the sender is the SegmentToolbar. Any other sender throws here.
                var segmentToolbar = (Lantedor.Windows.Controls.SegmentToolbar)sender;
                if (segmentToolbar.Focusable)
                    segmentToolbar.Focus(); //prevent picture control that have focus to eat keyboard ctrl + enter

                ApplyCurrentPage();
            }
            finally
            {
                m_handleSelection = true;
            }
        }

        private void OnTabPreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region Commands

        /// <summary>
        /// Commits command evaluated.
        /// </summary>
        private void OnCommitCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Both commands are reported as executable whether or not any page changed.
            args.CanExecute = true;
            args.Handled = true;
        }

        /// <summary>
        /// Commits command executed.
        /// </summary>
        private void OnCommitCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // A page that does not implement ICommittableControl fails the cast inside the try, so
            // it ends up in the general catch and is shown in a message box. Proxy errors go to
            // the shared helper instead. Either way the loop goes on with the next page.
            foreach (var tabPage in m_modifiedTabPages)
            {
                try
                {
                    ((Lantedor.Windows.Forms.ICommittableControl)tabPage).CommitConfiguration();
                }
                catch (DirectoryProxyException e)
                {
                    EntityConfigurationHelper.HandleProxyException(e, tabPage);
                }
                catch (Exception e)
                {
                    EmoMessageBox.Show(e.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Stop);
                }
            }

            // The list is emptied after every page was tried, including pages whose commit threw.
            m_modifiedTabPages.Clear();
        }

        /// <summary>
        /// Rollbacks command executed.
        /// </summary>
        private void OnRollbackCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // Mirrors commit: each recorded page is rolled back on its own, failures are reported
            // per page, and the list is emptied afterwards.
            foreach (var tabPage in m_modifiedTabPages)
            {
                try
                {
                    ((Lantedor.Windows.Forms.ICommittableControl)tabPage).RollbackConfiguration();
                }
                catch (DirectoryProxyException e)
                {
                    EntityConfigurationHelper.HandleProxyException(e, tabPage);
                }
                catch (Exception e)
                {
                    EmoMessageBox.Show(e.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Stop);
                }
            }
            m_modifiedTabPages.Clear();
        }

        /// <summary>
        /// Rollbacks command evaluated.
        /// </summary>
        private void OnRollbackCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Rollback is evaluated the same way as Commit.
            args.CanExecute = true;
            args.Handled = true;
        }

        #endregion

        public void Initialize(IWorkspace workspace)
        {
            // Must run before LoadConfig, because the load reads Proxy, Workspace and
            // m_configurationService.
            if (workspace == null)
                throw new ArgumentNullException();

            Workspace = workspace;
            Proxy = workspace.Proxy;

            m_statusBar.Initialize(workspace);

            AddCommandHandler(WorkspaceCommands.Rollback, OnRollbackCommandEvaluated, OnRollbackCommandExecuted);
            AddCommandHandler(WorkspaceCommands.Commit, OnCommitCommandEvaluated, OnCommitCommandExecuted);

            // The service is fetched after the handlers are registered. SubscribeConfigToolService
            // and the dispose path skip it when it is null, but LoadConfig calls it without a
            // check.
            m_configurationService = Workspace.Services.Get<IConfigurationService>();
            SubscribeLoaded();
            SubscribeProxy();
            SubscribeConfigToolService();
        }

        public bool LoadConfig(Guid desiredEntityId)
        {
            // Loads with no preferred type, so GetViewableEntity decides m_expandedType.
            return LoadConfig(desiredEntityId, EntityType.Undefined);
        }

        public bool LoadConfig(Guid desiredEntityId, Enum @enum)
        {
            // This is the only way LoadConfig returns false: Initialize has not supplied a proxy.
            if (Proxy == null)
                return false;

            Guid subEntityId = Guid.Empty;
            // When the id is an agent, the agent's role is loaded instead and the agent becomes
            // the sub-entity used to choose the default page.
            var agent = Proxy.EntityManager.GetEntity<IBOAgent>(desiredEntityId);
            if (agent != null)
            {
                subEntityId = agent.EntityGuid;
                desiredEntityId = agent.RoleId;
            }

            return LoadConfig(desiredEntityId, @enum, subEntityId);
        }

        public bool LoadConfig(Guid desiredEntityId, Enum @enum, Guid subEntityId)
        {
            // Reset on every load. It is set back to false further down only when no pages were
            // found.
            HasSufficientPrivileges = true;

            // A TaskCustomItem always shows the system configuration entity. m_expandedType is set
            // after GetViewableEntity because that call resets it.
            if (@enum is TaskCustomItem)
            {
                m_entity = GetViewableEntity(Guids.SystemConfiguration);
                m_expandedType = @enum;
            }
            else
            {
                m_entity = GetViewableEntity(desiredEntityId);
            }

            Guid entityId = Guid.Empty;
            if (m_entity != null)
            {
                entityId = m_entity.EntityGuid;
            }

            // Guid.Empty when no viewable entity was resolved.
            Entity = entityId;

            // Update current entity display in the Diagnostic Tool
            IOptionsExtension diagToolOptions = Workspace.Options["Diagnostic"];
            if (diagToolOptions != null)
            {
                diagToolOptions["LastEntityDisplayed"] = Entity;
            }

            // The cursor override is put back in the finally block even on the early return below.
            var oldCursor = Cursor;
            try
            {
                Mouse.OverrideCursor = Cursors.AppStarting;

                // Releasing pages
                m_configurationService.Release(m_configPages);

                // GetEntityPages sets and then clears m_isLoadingPages itself, so the flag is set
                // again here for the assignment phase.
                var pages = GetEntityPages(m_entity);

                m_isLoadingPages = true;

                if (m_configPages.Count > 0)
                {
                    // Old pages are detached on a snapshot copy before the list is cleared.
                    foreach (var page in m_configPages.ToList())
                    {
                        page.Entity = null;
                    }

                    CurrentTabPage = null;
                }

                // Cleaning
                m_configPages.Clear();

                if (pages != null)
                {
                    if (pages.Any())
                    {
                        foreach (var page in pages)
                        {
                            try
                            {
                                // Assigning the entity runs page code. If Entity no longer matches
                                // the id resolved at the start of this call, something run by that
                                // assignment has set it, and this call stops with true. It leaves
                                // m_configPages empty and skips the status bar, tab selection and
                                // bindings.
                                page.Entity = m_entity;

                                if (Entity != entityId)
                                {
                                    HasLoadConfigurationSuccessfully = true;
                                    return true;
                                }
                            }
                            catch (Exception e)
                            {
                                // A page that fails to take the entity is only traced and is still
                                // added below.
                                ApplicationDiagnostic.Trace($"Error occured while initializing page {page}", e);
                            }
                        }

                        foreach (var page in pages)
                        {
                            m_configPages.Add(page);
                        }

                        // The first page that supports the sub-entity becomes the default page and
                        // receives that entity. Later pages are not checked.
                        if (subEntityId != Guid.Empty)
                        {
                            foreach (IConfigurationTabPage rPage in m_configPages)
                            {
                                if (rPage is ISubConfigurationTabPage page)
                                {
                                    if (page.IsSubEntitySupported(subEntityId))
                                    {
                                        m_guidDefaultPage = page.Identifier;
                                        page.SubEntity = Proxy.EntityManager.GetEntity<IBOEntity>(subEntityId);
                                        break;
                                    }
                                }
                            }
                        }

                        // Matched by the Release at the start of the next load and in Dispose.
                        m_configurationService.AddRef(m_configPages);
                    }

                    // A custom entity with no pages may be shown by a plugin, so it is not treated
                    // as lacking privileges. For example, a non-custom entity with an id but no
                    // pages sets HasSufficientPrivileges to false, while a null entity leaves
                    // Entity empty and the flag true.
                    bool couldBePlugin = (m_entity != null && m_entity.Type == EntityType.Custom && !pages.Any());

                    // Check privileges for super admins
                    if (m_configPages.Count == 0 && Entity != Guid.Empty && !couldBePlugin)
                        HasSufficientPrivileges = false;
                }
            }
            finally
            {
                m_isLoadingPages = false;
                Mouse.OverrideCursor = oldCursor;
            }

            // These steps run after the finally block, so m_isLoadingPages is already false and
            // ApplyCurrentPage inside ShowSelectedTab is not suppressed.
            m_statusBar.LoadEntity(m_entity);

            ShowSelectedTab();
            UpdateWatermark();
            SetEntityBindings();

            HasLoadConfigurationSuccessfully = true;
            return true;
        }

        /// <summary>
        /// Subscribes to Proxy events.
        /// </summary>
        protected virtual void SubscribeProxy()
        {
            // Skipped when there is no proxy. Virtual, so a derived view can change what it
            // listens to.
            if (Proxy != null)
            {
                Proxy.LoggedOff += OnProxyLoggedOff;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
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
        /// Helper that add a command handler. This automatically clean up all the command handler when the page is released.
        /// </summary>
        /// <param name="commandId"></param>
        /// <param name="evaluateCommand"></param>
        /// <param name="executeCommand"></param>
        protected void AddCommandHandler(Guid commandId, Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluateCommand, Action<IWorkspaceCommand, ExecuteCommandEventArgs> executeCommand)
        {
            // Handlers are kept by the thunk helper and run through it in ExecuteCommand.
            m_commandThunkHelper.AddCommandHandler(new CommandHandler(commandId, evaluateCommand, executeCommand));
        }

        private void ApplyCurrentPage()
        {
            // Publishes the segment's selected item as CurrentTabPage unless pages are still
            // loading.
            if (m_isLoadingPages)
                return;

            CurrentTabPage = m_segment.SelectedItem;
        }

        private void DisposeEntityTypePluginPages()
        {
            // Disposes every page in every list and then drops all entries.
            foreach (List<ICustomConfigPage> pages in m_dicEntityTypePluginPages.Values)
            {
                foreach (ICustomConfigPage page in pages)
                {
                    page.Dispose();
                }
            }
            m_dicEntityTypePluginPages.Clear();
        }

        private void DisposePlugins()
        {
            // Each presenter is unsubscribed from the service before it is disposed, and the list
            // is emptied so the next load starts without plugins.
            foreach (IConfigurationTabPage page in m_pluginPages)
            {
                if (m_configurationService != null)
                    m_configurationService.UnsubscribePage(page);

                page.Dispose();
            }

            m_pluginPages.Clear();
        }

        /// <summary>
        /// Execute the command of the workspace.
        /// </summary>
        /// <param name="commandGuid"></param>
        private void ExecuteCommand(Guid commandGuid)
        {
            // Does nothing without a workspace proxy. Otherwise it looks up the command by id and
            // runs it through the thunk helper.
            if (Workspace?.Proxy != null)
            {
                m_commandThunkHelper.ExecuteCommand(Workspace.CommandManager[commandGuid], new ExecuteCommandEventArgs());
            }
        }

        private void FireClosed()
        {
            // Raised after Apply or Undo, with empty arguments.
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        private IList<IConfigurationTabPage> GetEntityPages(IBOEntity entity)
        {
            // Always returns a list, never null. It is empty for a null entity or when the user
            // lacks View access.
            List<IConfigurationTabPage> entityPages = new List<IConfigurationTabPage>();

            if (entity != null)
            {
                // The default page is looked up from m_expandedType, which GetViewableEntity or
                // LoadConfig has just set.
                m_guidDefaultPage = m_configurationService.GetDefaultPage(m_expandedType);

                try
                {
                    if (Workspace.Privileges.HasPrivilege(entity.EntityGuid, EntityAccessLevel.View))
                    {
                        try
                        {
                            m_isLoadingPages = true;

                            IList<IConfigurationTabPage> pages;
                            // A TaskCustomItem asks for its own pages. Any other value asks for
                            // the entity's pages.
                            if (m_expandedType is TaskCustomItem taskCustomItem)
                                pages = m_configurationService.GetPages(taskCustomItem);
                            else
                                pages = m_configurationService.GetPages(entity.EntityGuid);

                            if (pages != null)
                            {
                                foreach (IConfigurationTabPage page in pages)
                                {
                                    entityPages.Add(page);
                                }
                            }

                            // Plugin pages are placed after the first page, before sorting.
                            InsertPluginPages(entity, ref entityPages);
                        }
                        catch (Exception ex)
                        {
                            // because we are in loading and need fail in this point to continue to load the others page we permit the fail in the init.
                            ApplicationDiagnostic.Trace($"Error occured while loading pages of entity {entity.EntityGuid}", ex);
                        }
                        finally
                        { m_isLoadingPages = false; }
                    }
                }
                catch (Exception e)
                {
                    // Only errors outside the page loading, such as the privilege check, reach
                    // this message box.
                    EmoMessageBox.ShowException(e);
                }
            }
            // Nulls are removed and the rest ordered by Priority. The sort is stable, so pages
            // with equal priority keep their insertion order, which is where the plugin position
            // still counts.
            return entityPages.Where(page => page != null).OrderBy(page => page.Priority).ToList();
        }

        private IBOEntity GetViewableEntity(Guid guidEntity)
        {
            // Resolves the entity whose configuration is shown in place of the requested one, and
            // records its type in m_expandedType, or Undefined when nothing resolves.
            m_expandedType = EntityType.Undefined;
            IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity, true);
            if (boEntity != null)
            {
                // A turnstile access point is replaced by its parent access point group. The Unit
                // and Area checks below then apply to that group.
                if (boEntity.Type == EntityType.AccessPoint)
                {
                    IBOAccessPoint boAccessPoint = boEntity as IBOAccessPoint;
                    if (boAccessPoint != null && boAccessPoint.AccessPointType == AccessPointType.Turnstile)
                    {
                        Guid apgGuid = boAccessPoint.GetParentAPG();
                        boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(apgGuid);
                    }
                }

                // A unit that is a device is replaced by its physical parent.
                if (boEntity != null && boEntity.Type == EntityType.Unit)
                {
                    IBODevice boDevice = boEntity as IBODevice;
                    if (boDevice != null)
                    {
                        Guid physicalParent = boDevice.PhysicalParent;
                        boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(physicalParent);
                    }
                }
                else if (boEntity != null && boEntity.Type == EntityType.Area)
                {
                    IBOArea boArea = boEntity as IBOArea;

                    // A federated area is replaced by its owner's master role. The result becomes
                    // null when any hierarchical parent area is federated too.
                    if ((boArea != null) && boArea.IsFederatedDirectory)
                    {
                        boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(boArea.Owners.MasterRole);

                        if (boEntity != null)
                        {
                            foreach (Guid parentGuid in boArea.HierarchicalParents)
                            {
                                IBOArea parentArea = Proxy.EntityManager.GetEntity<IBOArea>(parentGuid);
                                if (parentArea != null && parentArea.IsFederatedDirectory)
                                {
                                    boEntity = null;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (boEntity != null)
            {
                m_expandedType = boEntity.Type;
            }

            return boEntity;
        }

        private void InsertPluginPages(IBOEntity boEntity, ref List<IConfigurationTabPage> pages)
        {
            // Presenters from the previous load are disposed before new ones are created.
            DisposePlugins();

            // Plugins go after the first page, or at the start when there are none. For example,
            // with 3 pages and 2 plugins, the plugins land at indices 1 and 2 and the other pages
            // shift down.
            int pos = Math.Min(1, pages.Count);

            var pCS = Workspace.Services.Get<IConfigurationService>();

            if (pCS != null)
            {
                // Plugin pages come from the service fetched here, while the presenters subscribe
                // through m_configurationService.
                IList<IEntityConfigurationPage> pagesPlugins = pCS.AddAdditionnalConfigurationPages(boEntity, Workspace);

                if (pagesPlugins != null && pagesPlugins.Count > 0)
                {
                    foreach (IEntityConfigurationPage page in pagesPlugins)
                    {
                        // Each plugin page is wrapped in a presenter, which this view tracks for
                        // disposal.
                        PluginContainerPagePresenter cCP = new PluginContainerPagePresenter();
                        cCP.Initialize(Workspace);
                        m_pluginPages.Add(cCP);
                        m_configurationService.SubscribePage(cCP);
                        cCP.SetContent(page);
                        pages.Insert(pos++, cCP);
                    }
                }
            }
        }

        private void SetEntityBindings()
        {
            // Skipped when there are no items.
            if (m_segment == null || m_segment.Items.Count == 0)
                return;

            // Name and description are bound two-way to the first section only when it is a
            // ConfigurationSubPagePresenter. Otherwise any binding from an earlier load is left as
            // it was.
            var firstPage = m_segment.Items[0] as ConfigurationSubPagePresenter;
            if (firstPage != null)
            {
                var nameBinding = new Binding()
                {
                    Source = firstPage,
                    Path = new PropertyPath("EntityName"),
                    Mode = BindingMode.TwoWay
                };

                var descriptionBinding = new Binding()
                {
                    Source = firstPage,
                    Path = new PropertyPath("Description"),
                    Mode = BindingMode.TwoWay
                };
                this.SetBinding(EntityNameProperty, nameBinding);
                this.SetBinding(EntityDescriptionProperty, descriptionBinding);
            }
        }

        private void ShowSelectedTab()
        {
            // Picks the tab to show: first the default page, but only if it is visible, and if it
            // is hidden the search stops.
            IConfigurationTabPage selectedTabPage = null;

            // Looking visible default page
            foreach (IConfigurationTabPage page in m_segment.Items)
            {
                if (m_guidDefaultPage.Equals(page.Identifier))
                {
                    if (!page.IsTabVisible)
                        break;

                    selectedTabPage = page;
                    break;
                }
            }

            // Failing that, the first visible page that was active before this reset is chosen.
            // Every page then has IsActive cleared.
            foreach (IConfigurationTabPage page in m_segment.Items)
            {
                if (page.IsTabVisible && selectedTabPage == null && page.IsActive)
                {
                    selectedTabPage = page;
                }

                page.IsActive = false;
            }

            if (selectedTabPage != null)
            {
                // The chosen page is reactivated. If it is already selected, setting SelectedItem
                // would raise no selection change, so ApplyCurrentPage is called directly.
                selectedTabPage.ForceReactivation();

                // If the selectedTabPage is already the selected one, reset IsActive, and refresh the status bar
                if (m_segment.SelectedItem == selectedTabPage)
                {
                    ApplyCurrentPage();
                    return;
                }

                // Setting the selection raises the selection handler, which publishes the page
                // through ApplyCurrentPage.
                m_segment.SelectedItem = selectedTabPage;
            }
            else
            {
                // This code ensures that the ApplyCurrentPage is called even if there is a pre-selected item in the configuration section ex. Embedded devices
                // If you remove this block, opening an embedded device for the first time won't load the credentials tab

                if (m_segment.SelectedItem != null)
                {
                    IConfigurationTabPage configPage = m_segment.SelectedItem as IConfigurationTabPage;

                    if (configPage != null)
                    {
                        configPage.ForceReactivation();
                        ApplyCurrentPage();
                    }
                }
                else
                {
                    // Il peut arriver que ce soit un plugin et qu'il n y a aucunes pages.  Dans ce cas,
                    // on veut afficher quand même ce plugin.
                    bool selectSinglePage = m_expandedType is TaskCustomItem &&
                                            m_configPages.Count == 1;

                    // With a TaskCustomItem and exactly one page, that page is selected even
                    // though it was neither default nor active.
                    if (selectSinglePage)
                        m_segment.SelectedItem = m_configPages[0];
                }
            }
        }

        private void SubscribeConfigToolService()
        {
            // Changes and undos reported by pages reach OnTabConfigurationChanged and
            // OnTabConfigurationUnChanged only when the service exists.
            if (m_configurationService != null)
            {
                m_configurationService.ConfigurationChanged += OnTabConfigurationChanged;
                m_configurationService.ConfigurationUnchanged += OnTabConfigurationUnChanged;
            }
        }

        private void SubscribeLoaded()
        {
            // Hooked up in Initialize and removed on Dispose.
            Loaded += OnLoaded;
        }

        private void SubscribeScrollViewer()
        {
            // Lets OnScrollAnimationCompleted clear m_isScrolling once a selection-driven scroll
            // finishes.
            m_scrollViewer.AnimationCompleted += OnScrollAnimationCompleted;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The scroll viewer is subscribed each time the control is loaded.
            SubscribeScrollViewer();

            // Ensure all fields has their Active flag activated/called
            // ConfigurationSubPagePresenter custom controls won't be updating BindingElements otherwise
            // (ex. AreaConfigCameraPageControl deletion -> element stick around in Config Card until mouse hover)
            foreach (var item in m_segment.Items)
            {
                if (item is ConfigurationSubPagePresenter configPage)
                {
                    // Every section presenter is activated when the control loads.
                    configPage.IsActive = true;   
                }
            }
        }

        private void UnsubscribeLoaded()
        {
            Loaded -= OnLoaded;
        }

        private void UnsubscribeScrollViewer()
        {
            m_scrollViewer.AnimationCompleted -= OnScrollAnimationCompleted;
        }

        private void UnsubscribeConfigToolService()
        {
            if (m_configurationService != null)
            {
                m_configurationService.ConfigurationChanged -= OnTabConfigurationChanged;
                m_configurationService.ConfigurationUnchanged -= OnTabConfigurationUnChanged;
            }
        }

        private void UpdateWatermark()
        {
            // Redrawn on load and when the shown entity's Nodes, or a device's Name, change.
            m_watermark.Source = EntityImage.GetLargeImage(Proxy, Entity, true);
        }

        private void SectionListItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnTabsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while the selection comes from scrolling.
            if (m_isScrolling)
                return;

            IConfigurationTabPage selectedTab = m_segment.SelectedItem as IConfigurationTabPage;

            for (int i = 0; i < m_segment.Items.Count; i++)
            {
                if (m_segment.Items[i] == selectedTab)
                {
                    // The flag stays set until the scroll animation completes, so offsets passed
                    // during the animation do not move the selection. If the selected tab is not
                    // found, nothing changes.
                    m_isScrolling = true;

                    double scrollOffset = GetSectionScrollOffset(i);

                    m_scrollViewer.ScrollToPosition(scrollOffset);

                    return;
                }
            }
        }

        private void OnScrollAnimationCompleted(object sender, EventArgs e)
        {
            // Re-enables both OnScrollChanged and OnTabsListBoxSelectionChanged.
            m_isScrolling = false;
        }
    }
}
