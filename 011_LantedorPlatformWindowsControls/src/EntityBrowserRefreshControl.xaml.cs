using System.Windows;
using System.Windows.Controls;
using Lantedor.Windows.Controls;


namespace Lantedor.Platform.Windows.Controls
{
  /// <summary>
  /// UI Tag for EntityBrowser's refresh button.
  /// </summary>
  public partial class EntityBrowserRefreshControl : UserControl
  {
    #region Properties 

    /// <summary>
    /// Identifies the <see cref="IsQuerying"/> dependency property
    /// </summary>
    public static readonly DependencyProperty IsQueryingProperty = DependencyProperty.Register("IsQuerying", typeof(bool), typeof(EntityBrowserRefreshControl), new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets whether the EntityBrowserProvider is querying or not.
    /// </summary>
    public bool IsQuerying
    {
      get { return (bool)GetValue(IsQueryingProperty); }
      set { SetValue(IsQueryingProperty, value); }
    }

    /// <summary>
    /// Gets or sets the parent EntityBrowserProvider.
    /// </summary>
    protected EntityBrowserProvider Provider { get; private set; }
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityBrowserRefreshControl"/> class.
    /// </summary>
    public EntityBrowserRefreshControl()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Refreshes the control.
    /// </summary>
    private void OnButtonRefreshBrowser(object sender, RoutedEventArgs e)
    {
      var browser = this.FindAncestor<EntityBrowser>();

      // Force browser to re-select from the provider
      if (browser != null)
      {
        browser.Refresh();
      }
    }

    /// <summary>
    /// Called when the query has been executed.
    /// </summary>
    private void OnProviderRefreshed(object sender, System.EventArgs e)
    {
      this.IsQuerying = false;
    }

    /// <summary>
    /// Called when the query is being executed.
    /// </summary>
    private void OnProviderRefreshing(object sender, System.EventArgs e)
    {
      this.IsQuerying = true;
    }

    /// <summary>
    /// Initializes the <see cref="EntityBrowserRefreshControl"/>. This method should ideally be called once the EntityBrowser hierarchy is ready, unless
    /// this component is set upfront and kept in the hierarchy manually.
    /// </summary>
    /// <param name="provider">The provider.</param>
    public void Initialize(EntityBrowserProvider provider)
    {
      this.Provider = provider;
      provider.Refreshing += this.OnProviderRefreshing;
      provider.Refreshed += this.OnProviderRefreshed;
    }
  }
}
