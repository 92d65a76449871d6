using System;
using System.Windows;
using System.Windows.Input;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.FeatureAvailability
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for FeatureManagementCtl.xaml.
  /// </summary>
  public partial class FeatureManagementCtl
  {
    #region Dependency Property Keys

    /// <summary>
    /// The small screen property key
    /// </summary>
    public static readonly DependencyPropertyKey IsSmallPropertyKey = DependencyProperty.RegisterReadOnly("IsSmall",
      typeof(bool), typeof(FeatureManagementCtl), new PropertyMetadata(false));

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Is Local Feaures property.
    /// </summary>
    public static readonly DependencyProperty IsLocalFeaturesProperty = DependencyProperty.Register(
        "IsLocalFeatures",
        typeof(bool),
        typeof(FeatureManagementCtl),
        new UIPropertyMetadata(false));

    /// <summary>
    /// The presnter property
    /// </summary>
    public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(
      "Presenter",
      typeof(FeatureManagementPresenter),
      typeof(FeatureManagementCtl),
      new UIPropertyMetadata(null));

    /// <summary>
    /// The should initialize to default property
    /// </summary>
    public static readonly DependencyProperty ShouldInitializeToDefaultProperty = DependencyProperty.Register(
      "ShouldInitializeToDefault",
      typeof(bool),
      typeof(FeatureManagementCtl),
      new UIPropertyMetadata(false));

    #endregion

    #region Events

    public event EventHandler IsModified;

    #endregion

    #region Properties

    /// <summary>
    /// Use for reset features checkbox
    /// </summary>
    public bool IsLocalFeatures
    {
      get { return (bool)GetValue(IsLocalFeaturesProperty); }
      set { SetValue(IsLocalFeaturesProperty, value); }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is small.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is small; otherwise, <c>false</c>.
    /// </value>
    public bool IsSmall
    {
      get { return (bool)GetValue(IsSmallPropertyKey.DependencyProperty); }
      private set { SetValue(IsSmallPropertyKey, value); }
    }

    /// <summary>
    /// Gets or sets the presenter.
    /// </summary>
    /// <value>
    /// The presenter.
    /// </value>
    public FeatureManagementPresenter Presenter
    {
      get { return (FeatureManagementPresenter)GetValue(PresenterProperty); }
      set { SetValue(PresenterProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [should initialize to default].
    /// </summary>
    /// <value>
    /// <c>true</c> if [should initialize to default]; otherwise, <c>false</c>.
    /// </value>
    public bool ShouldInitializeToDefault
    {
      get { return (bool)GetValue(ShouldInitializeToDefaultProperty); }
      set { SetValue(ShouldInitializeToDefaultProperty, value); }
    }

    #endregion

    #region Fields

    /// <summary>
    /// The is loading flag to avoid checkbox changed event to trigger inapper localsetting update
    /// </summary>
    private bool m_isLoading;

    /// <summary>
    /// The is editing flag to avoid CPU consumption
    /// </summary>
    private bool m_isEditing;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureManagementCtl"/> class.
    /// </summary>
    public FeatureManagementCtl()
    {
      InitializeComponent();
      Presenter = new FeatureManagementPresenter();
    }   

    #endregion

    #region Event Handlers

    /// <summary>
    /// Button check all click event.
    /// </summary>
    private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
    {
      foreach (var feature in Presenter.FeatureList)
      {
        feature.IsChecked = true;
        Presenter.ChangeAvailability(feature.FeatureGuid, true);
      }

      if (IsModified != null)
      {
        IsModified(this, new EventArgs());
      }
    }

    /// <summary>
    /// Button Uncheck all clkck event.
    /// </summary>
    private void OnButtonUncheckAllClick(object sender, RoutedEventArgs e)
    {
      foreach (var feature in Presenter.FeatureList)
      {
        feature.IsChecked = false;
        Presenter.ChangeAvailability(feature.FeatureGuid, false);
      }

      if (IsModified != null)
      {
        IsModified(this, new EventArgs());
      }
    }

    /// <summary>
    /// Handles the feature checkbox checked event.
    /// </summary>
    private void OnCheckBoxFeaturesChecked(object sender, RoutedEventArgs e)
    {
      if (!m_isEditing)
      {
        m_isEditing = true;

        // Get the related guid.
        var checkbox = sender as CheckBox;
        if (checkbox != null)
        {
          if (!m_isLoading)
          {
            var currentGuid = new Guid(checkbox.Uid);
            Presenter.ChangeAvailability(currentGuid, true);

            if (IsModified != null)
            {
              IsModified(this, new EventArgs());
            }
          }
        }

        m_isEditing = false;
      }

      e.Handled = true;
    }

    /// <summary>
    /// Handles the feature checkbox loaded event.
    /// </summary>
    private void OnCheckBoxFeaturesLoaded(object sender, RoutedEventArgs e)
    {
      // Get the related guid.
      var checkbox = sender as CheckBox;
      if (checkbox != null)
      {
        m_isLoading = true;
        var currentGuid = new Guid(checkbox.Uid);
        if (currentGuid == Guid.Empty) // Case where the feature guid was not specified in the config file.
        {
          checkbox.Visibility = Visibility.Collapsed;
        }
        else
        {
          checkbox.IsChecked = FeatureAvailabilityManager.Instance.IsAvailable(currentGuid);
        }

        m_isLoading = false;
      }

      e.Handled = true;
    }

    /// <summary>
    /// Handles the feature checkbox unchecked event.
    /// </summary>
    private void OnCheckBoxFeaturesUnchecked(object sender, RoutedEventArgs e)
    {
      if (!m_isEditing)
      {
        m_isEditing = true;

        // Get the related guid.
        var checkbox = sender as CheckBox;
        if (checkbox != null)
        {
          if (!m_isLoading)
          {
            var currentGuid = new Guid(checkbox.Uid);
            Presenter.ChangeAvailability(currentGuid, false);

            if (IsModified != null)
            {
              IsModified(this, new EventArgs());
            }
          }
        }

        m_isEditing = false;
      }

      e.Handled = true;
    }

    /// <summary>
    /// Handles the image MouseLeftButtonDown event.
    /// </summary>
    private void OnImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ClickCount == 2 && Keyboard.Modifiers == ModifierKeys.Control)
      {
        Presenter.LoadHiddenFeatures = !Presenter.LoadHiddenFeatures;
        Reload();
      }

      e.Handled = true;
    }

    /// <summary>
    /// Handles the OnSizeChanged event.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      IsSmall = ActualWidth < 550d;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Initialize()
    {
      IsLocalFeatures = FeatureAvailabilityManager.Instance.IsLocalSave;

      // Load all features in availability mode.
      Reload();
    }

    /// <summary>
    /// Reloads this instance.
    /// </summary>
    public void Reload()
    {
      IsLocalFeatures = FeatureAvailabilityManager.Instance.IsLocalSave;

      // Load all features in availability mode.
      Presenter.LoadFeatures(ShouldInitializeToDefault);
    }

    #endregion
  }
}
