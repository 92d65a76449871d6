/*
 * Shows a right-aligned bar that slides in when the loaded entity is a task that is not running,
 * is unreachable, or runs on hardware in backward compatibility mode, and slides out otherwise.
 * Initialize must run first: it takes the proxy from the workspace and subscribes to entity
 * invalidation, and LoadEntity and Dispose both rely on that. LoadEntity and matching invalidation
 * events call Update, which sets the read-only ErrorMessage, ErrorSeverity and ShowErrors
 * properties. A change of ShowErrors animates the body's margin. The three converters map
 * ErrorSeverity to the brushes bound in the XAML, and the hyperlink opens a modal diagnostic
 * dialog for the entity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lantedor.Platform.Windows.Controls.Diagnostics;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls
{
  /// <summary>Displays a bar allowing users to either check for errors or open a diagnostic pane</summary>
  public partial class EntityStatusBar : UserControl, IWorkspaceExtension, IDisposable
  {
    #region Fields

    /// <summary>Dependency property Id used for bindings.</summary>
    public static readonly DependencyProperty CanUserDiagnoseCurrentEntityProperty = DependencyProperty.Register(
      "CanUserDiagnoseCurrentEntity",
      typeof(Boolean),
      typeof(EntityStatusBar));

    /// <summary>Dependency property Id used for bindings</summary>
    private static readonly DependencyPropertyKey ErrorMessagePropertyKey = DependencyProperty.RegisterReadOnly(
      "ErrorMessage",
      typeof(String),
      typeof(EntityStatusBar),
      new UIPropertyMetadata(String.Empty));

    /// <summary>Dependency property Id used for bindings.</summary>
    private static readonly DependencyPropertyKey ErrorSeverityPropertyKey = DependencyProperty.RegisterReadOnly(
      "ErrorSeverity",
      typeof(Severity),
      typeof(EntityStatusBar),
      new UIPropertyMetadata(Severity.Information));

    /// <summary>Dependency property Id used for bindings.</summary>
    private static readonly DependencyPropertyKey ShowErrorsPropertyKey = DependencyProperty.RegisterReadOnly(
      "ShowErrors",
      typeof(Boolean),
      typeof(EntityStatusBar),
      new PropertyMetadata(false, OnPropertyShowErrorsChanged));

    /// <summary>The entity whose status are to be shown.</summary>
    private IBOEntity m_entity;
    #endregion

    #region Properties

    /// <summary>Get a value indicative if the user can see diagnostics of the current entity.</summary>
    public bool CanUserDiagnoseCurrentEntity
    {
      get
      {
        return (bool)GetValue(CanUserDiagnoseCurrentEntityProperty);
      }
      set
      {
        SetValue(CanUserDiagnoseCurrentEntityProperty, value);
      }
    }

    /// <summary>Message of the error.</summary>
    public String ErrorMessage
    {
      get
      {
        return (String)GetValue(ErrorMessagePropertyKey.DependencyProperty);
      }
      private set
      {
        SetValue(ErrorMessagePropertyKey, value);
      }
    }

    /// <summary>Severity of the err.</summary>
    public Severity ErrorSeverity
    {
      get
      {
        return (Severity)GetValue(ErrorSeverityPropertyKey.DependencyProperty);
      }
      set
      {
        // Setting through the key lets this public setter write the property even though it is
        // registered read-only, so outside code can change the severity and with it the bar's
        // colors.
        SetValue(ErrorSeverityPropertyKey, value);
      }
    }

    /// <summary>Gets the proxy used.</summary>
    public IDatastoreProxy Proxy { get; private set; }

    /// <summary>Controls if the error message are shown or not.</summary>
    public bool ShowErrors
    {
      get
      {
        return (bool)GetValue(ShowErrorsPropertyKey.DependencyProperty);
      }
      private set
      {
        SetValue(ShowErrorsPropertyKey, value);
      }
    }

    /// <summary>Gets the workspace used by this control.</summary>
    public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }
    #endregion

    #region Constructor

    /// <summary>Initializes a new instance of the EntityStatusBar class.</summary>
    public EntityStatusBar()
    {
      InitializeComponent();
    }
    #endregion

    #region Public methods

    /// <summary>Dispose all resources used.</summary>
    public void Dispose()
    {
      // Detaches from the proxy's EntityInvalidated event so the proxy stops calling into this
      // control; if Initialize never ran, Proxy is null and nothing happens.
      UnsubscribeProxy();
    }

    #endregion
    #region Private methods

    /// <summary>Called when the ShowErrors property changes.</summary>
    private static void OnPropertyShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Dependency property callbacks receive only the owner object, so the change is forwarded to
      // the instance method that runs the animation.
      EntityStatusBar control = d as EntityStatusBar;
      if (control != null)
      {
        control.OnShowErrorsChanged();
      }
    }

    /// <summary>Triggered when the close button is clicked.</summary>
    private void OnCloseButtonClicked(object sender, EventArgs e)
    {
      // Toggling lets the arrow both collapse a shown bar and expand a hidden one, whether or not
      // an error currently exists.
      ShowErrors = !ShowErrors;
    }

    /// <summary>When an entity is invalidated, it could affect what's shown.</summary>
    private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
    {
      // Events arrive for all entities. Only updates for the loaded entity whose flags include
      // RunningState or BackwardCompatibilityMode refresh the bar, and Update runs once per
      // matching update if one event carries several.
      if (m_entity != null)
      {
        foreach (EventUpdateData update in e.Updates)
        {
          if (update.EntityGuid == m_entity.EntityGuid)
          {
            if ((update.ValidFlag & ValidFlag.RunningState) == ValidFlag.RunningState || (update.ValidFlag & ValidFlag.BackwardCompatibilityMode) == ValidFlag.BackwardCompatibilityMode)
            {
              Update();
            }
          }
        }
      }
    }

    /// <summary>Triggered when the entity hyperlink is clicked.</summary>
    private void OnShowDiagnosticClicked(object sender, EventArgs e)
    {
      // The bar collapses before the dialog opens and stays collapsed afterwards until ShowErrors
      // changes again.
      ShowErrors = false;
      if (m_entity != null)
      {
        if (m_entity.CanDiagnose)
        {
          // The diagnostic helper needs the workspace and this control's dispatcher; the dialog it
          // builds is shown modally and disposed once it closes.
          EntityDiagnostic diag = new EntityDiagnostic();
          diag.Initialize(Workspace, m_entity, this.Dispatcher);

          using (EntityDiagnosticDlg diagnosticDialog = diag.CreateDiagnosticDialogView())
          {
            diagnosticDialog.ShowDialog();
          }
        }
      }
    }

    /// <summary>The shown error has change or the fact that it is hidden.</summary>
    private void OnShowErrorsChanged()
    {
      ThicknessAnimation animationShowHide;
      if (ShowErrors)
      {
        // A zero right margin places the body fully inside the control; the bottom value of 2
        // matches the margin set in the XAML.
        animationShowHide = new ThicknessAnimation(new Thickness(0.0, 0.0, 0.0, 2.0), new Duration(TimeSpan.FromMilliseconds(200.0)));
      }
      else
      {
        // Hiding pushes the right-aligned body outward by the text's width plus 10, so with
        // ClipToBounds the message slides out of view while the arrow button at the left stays
        // visible; a 150-wide message gives a right margin of -160.
        animationShowHide = new ThicknessAnimation(new Thickness(0.0, 0.0, -m_textHidden.ActualWidth - 10.0, 2.0), new Duration(TimeSpan.FromMilliseconds(200.0)));
      }

      Storyboard.SetTarget(animationShowHide, m_body);
      Storyboard.SetTargetProperty(animationShowHide, new PropertyPath(MarginProperty));
      // Each change starts a new storyboard that animates from the current margin over 200 ms, and
      // the animation holds its end value, which keeps the bar where it stopped.
      Storyboard storyboard = new Storyboard();
      storyboard.Children.Add(animationShowHide);
      storyboard.Begin();
    }

    /// <summary>Initializes the control.</summary>
    public void Initialize(Lantedor.Workspace.IWorkspace workspace)
    {
      // The workspace must also implement the IWorkspace interface stored in the Workspace
      // property, or the cast throws.
      Guard.ArgumentNotNull(workspace, "workspace");

      this.Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
      Proxy = this.Workspace.Proxy;

      // Because Proxy is set here, Initialize must run before LoadEntity, which uses the proxy's
      // entity manager.
      SubscribeProxy();
    }

    /// <summary>Load an entity and refresh the status bar accordingly.</summary>
    public void LoadEntity(Guid entity)
    {
      // Looks the entity up through the proxy; a null result makes Update show no error.
      m_entity = Proxy.EntityManager.GetEntity<IBOEntity>(entity);
      Update();
    }

    /// <summary>Load an entity and refresh the status bar accordingly.</summary>
    public void LoadEntity(IBOEntity entity)
    {
      m_entity = entity;
      Update();
    }

    /// <summary>Subscribe Proxy's events.</summary>
    private void SubscribeProxy()
    {
      if (Proxy != null)
      {
        Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
      }
    }

    /// <summary>Unsubscribe Proxy's events.</summary>
    private void UnsubscribeProxy()
    {
      if (Proxy != null)
      {
        Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
      }
    }

    /// <summary>Updates the content of the widget.</summary>
    private void Update()
    {
      // Only one message is shown, and the running state picks it. A task that is not running
      // gives Critical, any unreachable entity gives Warning, and a running entity on hardware in
      // backward compatibility mode gives Information. Other states, entities that cannot be
      // diagnosed and a null entity give no error.
      bool error = false;
      if (m_entity != null)
      {
        if (m_entity.CanDiagnose)
        {
          bool isHardwareInBackwardCompatibleMode = false;
          // For a role, the compatibility mode comes from the server it currently runs on, and a
          // server that cannot be found counts as not in that mode.
          if (m_entity is IBORole)
          {
            var reader = Proxy.EntityManager.GetEntity<IBOServer>(((IBORole)m_entity).CurrentServer);
            isHardwareInBackwardCompatibleMode = (reader != null && reader.IsInBackwardCompatibilityMode);
          }
          else if (m_entity is IBOServer)
          {
            isHardwareInBackwardCompatibleMode = ((IBOServer)m_entity).IsInBackwardCompatibilityMode;
          }

          switch (m_entity.RunningState)
          {
            case RunningState.NotRunning:
              if (m_entity.Type == EntityType.Task)
              {
                ErrorMessage = TLanguage.GetString(10408);
                ErrorSeverity = Severity.Critical;
                error = true;
              }
              break;
            case RunningState.Unreachable:
              ErrorMessage = TLanguage.GetString(9421);
              ErrorSeverity = Severity.Warning;
              error = true;
              break;
            case RunningState.Running:
              if (isHardwareInBackwardCompatibleMode)
              {
                ErrorMessage = TLanguage.GetString(9422);
                ErrorSeverity = Severity.Information;
                error = true;
              }
              break;
          }
          // This is refreshed only for diagnosable entities; otherwise the previous value stays
          // bound to the hyperlink.
          CanUserDiagnoseCurrentEntity = m_entity.LoggedOnUserHasAccess(EntityAccessLevel.View);
        }
      }

      // Hiding starts before the message is cleared, so the animation uses the width of the last
      // message shown. ErrorSeverity keeps its last value when there is no error.
      ShowErrors = error;
      if (error == false)
      {
        ErrorMessage = String.Empty;
      }
    }

    #endregion
  }

  /// <summary>Make sure we have a way to convert the colors.</summary>
  public sealed class ErrorSeverityToColorConverter : Lantedor.Windows.Data.Converters.OneWayValueConverter
  {
    /// <summary>Method converting the value into something else</summary>
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Anything that is not a Severity, or is an unlisted value, gives a black background. Each
      // listed severity gives a vertical gradient whose first color sits at the bottom (point 0,1)
      // and second at the top.
      Brush foreground = Brushes.Black;
      if (value is Severity)
      {
        switch ((Severity)value)
        {
          case Severity.Critical:
            foreground = new LinearGradientBrush((Color)ColorConverter.ConvertFromString("#FF0000"), (Color)ColorConverter.ConvertFromString("#AA0000"), new Point(0, 1), new Point(0, 0));
            break;
          case Severity.Warning:
            foreground = new LinearGradientBrush((Color)ColorConverter.ConvertFromString("#FFFF00"), (Color)ColorConverter.ConvertFromString("#BFBF00"), new Point(0, 1), new Point(0, 0));
            break;
          case Severity.Information:
            foreground = new LinearGradientBrush((Color)ColorConverter.ConvertFromString("#00AAFF"), (Color)ColorConverter.ConvertFromString("#0077FF"), new Point(0, 1), new Point(0, 0));
            break;
        }
      }
      // Cloning gives each binding its own brush instance instead of the shared one.
      return foreground.Clone();
    }
  }

  /// <summary>Make sure we have a way to convert the colors.</summary>
  public sealed class ErrorSeverityToForegroundColorConverter : Lantedor.Windows.Data.Converters.OneWayValueConverter
  {
    /// <summary>Method converting the value into something else</summary>
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Text and arrow are black only for Warning and white otherwise, including for input that is
      // not a Severity.
      Brush foreground = Brushes.White;
      if (value is Severity)
      {
        switch ((Severity)value)
        {
          case Severity.Critical:
            foreground = Brushes.White;
            break;
          case Severity.Warning:
            foreground = Brushes.Black;
            break;
          case Severity.Information:
            foreground = Brushes.White;
            break;
        }
      }
      return foreground.Clone();
    }
  }

  /// <summary>Make sure we have a way to convert the colors.</summary>
  public sealed class ErrorSeverityToHyperlinkColorConverter : Lantedor.Windows.Data.Converters.OneWayValueConverter
  {
    /// <summary>Method converting the value into something else</summary>
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only Critical gives Blue; every other severity and any value that is not a Severity gives
      // DodgerBlue.
      Brush foreground = Brushes.DodgerBlue;
      if (value is Severity)
      {
        Severity severity = (Severity)value;

        if (severity == Severity.Critical)
        {
          foreground = Brushes.Blue;
        }
      }
      return foreground.Clone();
    }
  }
}
