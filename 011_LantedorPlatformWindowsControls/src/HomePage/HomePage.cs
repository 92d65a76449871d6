/*
 * A WPF control that serves as a home page with several sections (tasks, private and public tasks,
 * tools, search, about). The CurrentSection dependency property selects the section, and the
 * favorites and recently used lists come from a home service found in the workspace. Initialize
 * must run before the page is shown or its section changes, because the section, load and connect
 * handlers use Workspace without a null check. Quick search text fills a result list from the home
 * service's filtered items. Entity results from the search child are appended when its query
 * completes, and a full search switches to the Search section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Platform.Windows.Controls.HomePage.Resources;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Data.Application;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
namespace Lantedor.Platform.Windows.Controls.HomePage
{
  public partial class HomePage : UserControl, IDisposable
  {
    /// <summary>
    /// Defaults to Tasks. The callback runs only on an actual change, so the default value never
    /// reaches OnCurrentSectionChanged.
    /// </summary>
    public static readonly DependencyProperty CurrentSectionProperty = DependencyProperty.Register(nameof (CurrentSection), typeof (HomePageSection), typeof (HomePage), new UIPropertyMetadata(HomePageSection.Tasks, new PropertyChangedCallback(HomePage.OnPropertyCurrentSectionChanged)));
    /// <summary>
    /// Only Bottom gives the bottom layout; Left, Right and Top all lay the buttons out along the
    /// bottom edge.
    /// </summary>
    public static readonly DependencyProperty DockPositionProperty = DependencyProperty.Register(nameof (DockPosition), typeof (Dock), typeof (HomePage), new UIPropertyMetadata(Dock.Left, new PropertyChangedCallback(HomePage.OnPropertyDockPositionChanged)));
    public static readonly DependencyProperty FavoritesItemsProperty = DependencyProperty.Register("FavoritesItems", typeof (ObservableCollection<IHomeItem>), typeof (HomePage));
    public static readonly DependencyProperty RecentlyUsedItemsProperty = DependencyProperty.Register("RecentlyUsedItems", typeof (ReadOnlyObservableCollection<IHomeItem>), typeof (HomePage));
    /// <summary>
    /// Stays true until a workspace connection finds no license.
    /// </summary>
    public static readonly DependencyProperty HasLicenseProperty = DependencyProperty.Register("HasLicense", typeof (bool), typeof (HomePage), (PropertyMetadata) new UIPropertyMetadata((object) true));

    public HomePageSection CurrentSection
    {
      get => (HomePageSection) this.GetValue(HomePage.CurrentSectionProperty);
      set => this.SetValue(HomePage.CurrentSectionProperty, value);
    }

    public Dock DockPosition
    {
      get => (Dock) this.GetValue(HomePage.DockPositionProperty);
      set => this.SetValue(HomePage.DockPositionProperty, value);
    }

    public ObservableCollection<IHomeItem> FavoritesItems
    {
      get => (ObservableCollection<IHomeItem>) this.GetValue(HomePage.FavoritesItemsProperty);
      set => this.SetValue(HomePage.FavoritesItemsProperty, value);
    }

    public ReadOnlyObservableCollection<IHomeItem> RecentlyUsedItems
    {
      get => (ReadOnlyObservableCollection<IHomeItem>) this.GetValue(HomePage.RecentlyUsedItemsProperty);
      set => this.SetValue(HomePage.RecentlyUsedItemsProperty, value);
    }

    /// <summary>
    /// Set only by Initialize. The as cast gives null when the given workspace does not also
    /// implement this interface.
    /// </summary>
    public IWorkspace Workspace { get; private set; }

    public bool HasLicense
    {
      get => (bool) this.GetValue(HomePage.HasLicenseProperty);
      set => this.SetValue(HomePage.HasLicenseProperty, (object) value);
    }

    /// <summary>
    /// Runs once per AppDomain. It merges the page's resource dictionary into the application
    /// resources so its styles resolve. When there is no current Application, nothing is merged,
    /// and any load failure is swallowed.
    /// </summary>
    static HomePage()
    {
      try
      {
        if (!(System.Windows.Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\HomePage\\Resources\\HomePageResources.xaml", UriKind.Relative)) is ResourceDictionary component) || System.Windows.Application.Current == null)
          return;
        System.Windows.Application.Current.Resources.MergedDictionaries.Add(component);
      }
      catch
      {
      }
    }

    public HomePage()
    {
      // This creates the named children (m_tasks, m_quickSearch and the others) before the tooltip
      // service is attached to the page.
      this.InitializeComponent();
      HomePageTooltipService.Initialize(this);
    }

    public void Dispose() => this.Dispose(true);

    /// <summary>
    /// Unsubscribing comes first so that connect or disconnect events can no longer reach the child
    /// sections after they are disposed. A call with disposing false does nothing.
    /// </summary>
    protected void Dispose(bool disposing)
    {
      if (!disposing)
        return;
      this.UnsubscribeWorkspace();
      this.m_publicTasks.Dispose();
      this.m_privateTasks.Dispose();
      this.m_tools.Dispose();
      this.m_tasks.Dispose();
      this.m_search.Dispose();
      this.m_about.Dispose();
    }

    private static void OnPropertyCurrentSectionChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      (d as HomePage)?.OnCurrentSectionChanged();
    }

    private static void OnPropertyDockPositionChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      (d as HomePage)?.OnDockPositionChanged();
    }

    private void OnButtonAboutClick(object sender, RoutedEventArgs e)
    {
      this.CurrentSection = HomePageSection.About;
    }

    private void OnButtonPrivateTasksClick(object sender, RoutedEventArgs e)
    {
      // The hierarchy is rebuilt and refreshed before the switch, so the section shows current
      // data as soon as it becomes visible.
      this.m_privateTasks.BuildHomeItemHierarchy();
      this.m_privateTasks.RefreshData(Guid.Empty);
      this.CurrentSection = HomePageSection.PrivateTasks;
    }

    private void OnButtonPublicTasksClick(object sender, RoutedEventArgs e)
    {
      this.m_publicTasks.BuildHomeItemHierarchy();
      this.m_publicTasks.RefreshData(Guid.Empty);
      this.CurrentSection = HomePageSection.PublicTasks;
    }

    private void OnButtonTasksClick(object sender, RoutedEventArgs e)
    {
      this.CurrentSection = HomePageSection.Tasks;
    }

    private void OnButtonToolsClick(object sender, RoutedEventArgs e)
    {
      this.CurrentSection = HomePageSection.Tools;
    }

    /// <summary>
    /// IsPublicTaskActive is true only while PublicTasks is current, and it is skipped when the
    /// workspace has no home service.
    /// </summary>
    private void OnCurrentSectionChanged()
    {
      IHomeService service = this.Workspace.Services.Get<IHomeService>();
      if (service != null)
        service.IsPublicTaskActive = this.CurrentSection == HomePageSection.PublicTasks;
      HomePageTooltipService.Reset();
    }

    private void OnDockPositionChanged()
    {
      // Example: with DockPosition Bottom the navigation buttons dock Top and m_safeMode docks
      // Bottom. With any other value the buttons dock Bottom and m_safeMode docks Top, so the two
      // always sit on opposite edges.
      Dock dock = this.DockPosition == Dock.Bottom ? Dock.Top : Dock.Bottom;
      Dock position = this.DockPosition == Dock.Bottom ? Dock.Bottom : Dock.Top;
      DockPanel.SetDock(this.m_quickSearch, dock);
      DockPanel.SetDock(this.m_tasksButton, dock);
      DockPanel.SetDock(this.m_privateTasksButton, dock);
      DockPanel.SetDock(this.m_publicTasksButton, dock);
      DockPanel.SetDock(this.m_toolsButton, dock);
      DockPanel.SetDock(this.m_toolsSeparator, dock);
      DockPanel.SetDock(this.m_tasksSeparator, dock);
      DockPanel.SetDock(this.m_aboutButton, dock);
      DockPanel.SetDock(this.m_optionsButton, dock);
      DockPanel.SetDock(this.m_connectSeparator, dock);
      DockPanel.SetDock(this.m_connectButton, dock);
      DockPanel.SetDock(this.m_safeMode, position);
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (this.IsVisible)
      {
        // The guard tour is stopped only when an initialized workspace exists, because the command
        // manager and active monitor are read here.
        if (this.Workspace != null && this.Workspace.IsInitialized)
          this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopGuardTour, (object) this.Workspace.ActiveMonitor);
        // Focus is queued at Background priority so it runs after layout, once the search box can
        // accept focus.
        this.Dispatcher.BeginInvoke((Action) (() => this.m_quickSearch.Focus()), DispatcherPriority.Background);
      }
      else
        HomePageTooltipService.Reset();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      this.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DisplayOptions, (object) null);
    }

    /// <summary>
    /// The search child always receives the text, even an empty one.
    /// </summary>
    private void OnQuickSearchLaunched(object sender, QuickSearchEventArgs e)
    {
      this.m_search.Value = e.Text;
      if (!string.IsNullOrEmpty(e.Text))
      {
        IHomeService service = this.Workspace.Services.Get<IHomeService>();
        if (service != null)
        {
          service.SearchFilter = e.Text;
          // A full search clears the dropdown and shows the Search section. A partial search fills
          // the dropdown only while the Search section is not already showing.
          if (e.IsFullSearch)
          {
            this.m_quickSearch.ClearResults();
            this.CurrentSection = HomePageSection.Search;
          }
          else
          {
            if (this.CurrentSection == HomePageSection.Search)
              return;
            // Flattens every filtered group's view into one result list. The item's group is the
            // category, its search relevance the priority and its first field the name.
            List<QuickSearchTextBox.ResultItem> toItems = new List<QuickSearchTextBox.ResultItem>();
            foreach (IHomeGroup filteredItem in service.FilteredItems)
            {
              foreach (IHomeItem homeItem in filteredItem.View)
              {
                QuickSearchTextBox.ResultItem resultItem = new QuickSearchTextBox.ResultItem();
                resultItem.Category = homeItem.HomeGroup;
                resultItem.Priority = homeItem.SearchRelevance;
                resultItem.Name = homeItem.Fields[0];
                resultItem.Icon = homeItem.HomeIcon;
                resultItem.Id = homeItem.HomeId;
                // The delegate is bound to this item, so choosing the result runs the item's own
                // Execute.
                resultItem.Execute = new Func<bool>(homeItem.Execute);
                toItems.Add(resultItem);
              }
            }
            this.m_quickSearch.InsertResults(toItems);
          }
        }
      }
      else
      {
        // With empty text the dropdown is cleared, and an open Search section falls back to Tasks.
        this.m_quickSearch.ClearResults();
        if (this.CurrentSection != HomePageSection.Search)
          return;
        this.CurrentSection = HomePageSection.Tasks;
      }
    }

    private void OnWorkspaceConnected(object sender, LoggedOnEventArgs e)
    {
      this.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DisplayOptions, (object) null);
      // The license is read again on each connection. Without one, the page shows About and public
      // tasks are not refreshed.
      this.HasLicense = this.Workspace.Proxy.EntityManager.SystemConfiguration.License != null;
      if (!this.HasLicense)
      {
        this.CurrentSection = HomePageSection.About;
      }
      else
      {
        this.m_publicTasks.RefreshData(Guid.Empty);
        this.CurrentSection = HomePageSection.Tasks;
        this.m_tasks.Reset();
      }
    }

    private void OnWorkspaceDisconnected(object sender, LoggedOffEventArgs e)
    {
      // HasLicense keeps its last value here; only the next connection updates it.
      this.CurrentSection = HomePageSection.Tasks;
      this.m_tasks.Reset();
      this.m_quickSearch.TextSearch = string.Empty;
      this.m_quickSearch.ClearResults();
    }

    private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
    {
      // The handler removes itself so that GetServices runs once, on the first Initialized event.
      this.Workspace.Initialized -= new EventHandler<InitializedEventArgs>(this.OnWorkspaceInitialized);
      this.GetServices();
    }

    public void Initialize(Lantedor.Workspace.IWorkspace workspace, ApplicationData data)
    {
      // A null workspace throws before any child is touched.
      if (workspace == null)
        throw new ArgumentNullException(nameof (workspace));
      this.Workspace = workspace as IWorkspace;
      // Children receive the original workspace object, while this page keeps the cast view in
      // Workspace.
      this.m_tasks.Initialize(workspace, data);
      this.m_privateTasks.Initialize(workspace);
      this.m_publicTasks.Initialize(workspace);
      this.m_search.Initialize(workspace);
      // The handler is attached right after the search child is initialized, so entity results
      // from any later query reach the quick search list.
      this.m_search.EntityQueryCompleted += new EventHandler(this.OnSearchEntityQueryCompleted);
      this.m_tools.Initialize(workspace);
      this.m_about.Initialize(workspace, data);
      this.m_quickSearch.Initialize(this.Workspace);
      this.m_optionsButton.Initialize((Lantedor.Workspace.IWorkspace) this.Workspace, WorkspaceCommands.DisplayOptions);
      // If the workspace is already initialized the service lists bind now; otherwise binding
      // waits for the Initialized event.
      if (this.Workspace.IsInitialized)
        this.GetServices();
      else
        this.Workspace.Initialized += new EventHandler<InitializedEventArgs>(this.OnWorkspaceInitialized);
      this.SubscribeWorkspace();
    }

    private void OnSearchEntityQueryCompleted(object sender, EventArgs e)
    {
      // Entity matches go only to the quick search dropdown, so they are dropped while the full
      // Search section is showing.
      if (this.CurrentSection == HomePageSection.Search)
        return;
      IConfigurationService service = this.Workspace.Services.Get<IConfigurationService>();
      if (service == null)
        return;
      // The category label comes from the shared language resource with the id shown.
      string categoryLabel = TLanguage.GetString(2071);
      List<QuickSearchTextBox.ResultItem> fromList = new List<QuickSearchTextBox.ResultItem>();
      // The priority counts up only for accepted entities, which keeps the order of
      // m_search.Items. Example: items A (access denied), B and C give B priority 1 and C priority
      // 2.
      int priority = 1;
      foreach (EntityItem entityItem in this.m_search.Items)
      {
        // An entity is listed only when the logged-on user has ClickableLinks access to it and its
        // type's features are available.
        if (entityItem != null && this.Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.ClickableLinks, entityItem.Guid) && HomePage.IsEntityTypeAvailable(entityItem.Type))
        {
          QuickSearchTextBox.ResultItem resultItem = new QuickSearchTextBox.ResultItem();
          resultItem.Category = categoryLabel;
          resultItem.Priority = priority++;
          resultItem.Name = entityItem.Name;
          resultItem.Icon = entityItem.Icon;
          // Each result's delegate captures its own entityItem and the configuration service, so
          // choosing it displays that entity.
          resultItem.Execute = (Func<bool>) (() => service.DisplayEntity(entityItem.Guid));
          fromList.Add(resultItem);
        }
      }
      this.m_quickSearch.AppendResults(fromList);
    }

    /// <summary>
    /// Every FeatureAvailabilityAttribute on the enum field must report its features as available;
    /// one failure returns false. A type with no attributes counts as available.
    /// </summary>
    public static bool IsEntityTypeAvailable(EntityType type)
    {
      FeatureAvailabilityAttribute[] attributes = Extension.GetFieldAttributes<FeatureAvailabilityAttribute>((Enum) type);
      foreach (FeatureAvailabilityAttribute attribute in attributes)
      {
        if (!FeatureAvailabilityManager.Instance.IsAvailable(attribute.Features))
          return false;
      }
      return true;
    }

    private void GetServices()
    {
      IHomeService service = this.Workspace.Services.Get<IHomeService>();
      if (service == null)
        return;
      // The service's collections are bound directly, so later changes in the service show up
      // without copying. Without a home service, both properties keep their earlier values.
      this.RecentlyUsedItems = service.RecentlyUsedItems;
      this.FavoritesItems = service.FavoritesItems;
    }

    private void SubscribeWorkspace()
    {
      // The null guard lets Dispose and UnsubscribeWorkspace run safely on a page that was never
      // initialized.
      if (this.Workspace == null)
        return;
      this.Workspace.Connected += new EventHandler<LoggedOnEventArgs>(this.OnWorkspaceConnected);
      this.Workspace.Disconnected += new EventHandler<LoggedOffEventArgs>(this.OnWorkspaceDisconnected);
    }

    private void UnsubscribeWorkspace()
    {
      if (this.Workspace == null)
        return;
      this.Workspace.Connected -= new EventHandler<LoggedOnEventArgs>(this.OnWorkspaceConnected);
      this.Workspace.Disconnected -= new EventHandler<LoggedOffEventArgs>(this.OnWorkspaceDisconnected);
    }
  }
}
