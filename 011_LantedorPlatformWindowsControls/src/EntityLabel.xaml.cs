/*
 * Renders Text in a read-only RichTextBox and turns every GUID found in it into an inline button
 * that shows the entity's name. Any change of Text or Workspace rebuilds the document, and nothing
 * is rendered until both are set. A button works as a link only when the logged-on user has View
 * access and the entity is not a dialer bookmark. Clicking asks the configuration service to
 * display the entity or, without that service, starts the configuration application through the
 * shell service. The tooltip repeats the text with names in place of the GUIDs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using ComponentInterfaces = Lantedor.Synergis.Common.Interfaces;
using Lantedor.Sentinel.Common;
using Lantedor.Platform.Interfaces;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Text;

namespace Lantedor.Platform.Windows.Controls
{
  /// <summary>Entity label. Displays a text in which entity ids are replaced by links to the entities.</summary>
  public partial class EntityLabel : ContentControl
  {
      #region Fields

    /// <summary>ShowEntityIcon dependency property.</summary>
    public static readonly DependencyProperty ShowEntityIconProperty = DependencyProperty.Register("ShowEntityIcon", typeof(bool), typeof(EntityLabel), new UIPropertyMetadata(true));

    /// <summary>Text dependency property Id used for bindings.</summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(EntityLabel), new UIPropertyMetadata(String.Empty, OnTextPropertyChanged));

    /// <summary>WorkspaceProperty dependency property.</summary>
    public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace), typeof(EntityLabel), new UIPropertyMetadata(null, OnTextPropertyChanged));

    #endregion Fields

    #region Events

    /// <summary>The link has been click occur.</summary>
    public event EventHandler<EventArgs<Guid>> EntityLinkButtonClicked;

    #endregion Events

    #region Properties

    /// <summary>Get or sets the flag indicating whether the control displays its associated entity icon.</summary>
    public bool ShowEntityIcon
    {
      get
      {
        return (bool)GetValue(ShowEntityIconProperty);
      }
      set
      {
        SetValue(ShowEntityIconProperty, value);
      }
    }

    /// <summary>Get or sets the text entity entity id to display.</summary>
    public String Text
    {
      get
      {
        return (String)GetValue(TextProperty);
      }
      set
      {
        SetValue(TextProperty, value);
      }
    }

    /// <summary>Gets/sets the workspace to which this widget is attached or null if the widget is not attached.</summary>
    public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace
    {
      get
      {
        return (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)GetValue(WorkspaceProperty);
      }
      set
      {
        SetValue(WorkspaceProperty, value);
      }
    }

    #endregion Properties

    #region Constructor

    /// <summary>Default constructor.</summary>
    public EntityLabel()
    {
      InitializeComponent();
    }

    #endregion Constructor

    #region Private functions

    /// <summary>Callback that update the text.</summary>
    private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Both Text and Workspace use this callback, so a change to either rebuilds the document on
      // the instance.
      EntityLabel control = d as EntityLabel;
      if (control != null)
      {
        control.OnTextPropertyChanged(e);
      }
    }

    /// <summary>Triggered when an entity button is clicked.</summary>
    private void OnEntityLinkButtonClick(object sender, RoutedEventArgs e)
    {
      var button = sender as Button;
      // Only buttons built by OnTextPropertyChanged are wired to this handler, and their
      // DataContext is the EntityItem for the linked GUID.
      if (button.DataContext is EntityItem)
      {
        var item = button.DataContext as EntityItem;
        // The configuration service is preferred. EntityLinkButtonClicked is raised only on this
        // path, after the entity has been displayed.
        var confService = this.Workspace.Services.Get<Lantedor.Synergis.Windows.Data.Interfaces.IConfigurationService>();
        if (confService != null)
        {
          confService.DisplayEntity(item.Guid);

          if (EntityLinkButtonClicked != null)
          {
            EntityLinkButtonClicked(this, new EventArgs<Guid>(item.Guid));
          }
        }
        else
        {
          var shellService = this.Workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.IShellService>();
          if (shellService != null)
          {
            // Without the configuration service, the GUID in its default hyphenated form becomes
            // the /entity argument of a new configuration application.
            string arguments = "/entity " + item.Guid;
            shellService.StartApplication(ApplicationType.Config, arguments);
          }
        }
      }
    }

    /// <summary>Function that update the text</summary>
    private void OnTextPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      string text = Text;
      StringBuilder sb = new StringBuilder();

      // With no Workspace the method does nothing, so the previous document and tooltip stay as
      // they were. Empty Text clears the document and tooltip.
      if (String.IsNullOrEmpty(text) == false && Workspace != null)
      {
       
        var paragraph = new Paragraph();

        // Each pass consumes the text up to and including the next GUID. The last pass without a
        // match appends the rest and empties the text. For "Door {GUID} opened" this gives the run
        // "Door ", one button, then the run " opened".
        while (text.Length > 0)
        {
          // Matches 8-4-4-4-12 hexadecimal digits in either case, either bare or enclosed in a
          // pair of braces.
          Regex regex = new Regex(@"(\{[0-9A-F]{8}\-[0-9A-F]{4}\-[0-9A-F]{4}\-[0-9A-F]{4}\-[0-9A-F]{12}\}|[0-9A-F]{8}\-[0-9A-F]{4}\-[0-9A-F]{4}\-[0-9A-F]{4}\-[0-9A-F]{12})", RegexOptions.IgnoreCase | RegexOptions.Compiled);
          Match matchEntity = regex.Match(text);

          if (matchEntity.Success)
          {
            string substringBeforeMatch = text.Substring(0, matchEntity.Index);
            text = text.Remove(0, matchEntity.Index + matchEntity.Value.Length);

            if (substringBeforeMatch.Length > 0)
            {
              paragraph.Inlines.Add(substringBeforeMatch);
              sb.Append(substringBeforeMatch);
            }

            Guid guid = new Guid(matchEntity.Value);
            ComponentInterfaces.DatastoreProxy.Entities.IBOEntity entity = this.Workspace.Proxy.EntityManager.GetEntity<ComponentInterfaces.DatastoreProxy.Entities.IBOEntity>(guid);
            
            // An agent is linked through its RoleId, so the button, the access check and the click
            // all refer to the role and not the agent.
            if (entity != null && entity.Type == EntityType.Agent)
            {
              ComponentInterfaces.DatastoreProxy.Entities.IBOAgent agent = entity as ComponentInterfaces.DatastoreProxy.Entities.IBOAgent;
              if (agent != null)
              {
                guid = agent.RoleId;
              }
            }
            

            EntityItem entityItem = new EntityItem(this.Workspace.Proxy, guid);
            Button button = new Button()
            {
              DataContext = entityItem,
              MinHeight = 0,
              IsEnabled = this.Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, guid)
            };
            // Dialer bookmarks are always shown as plain text, whatever the user's access level.
            if (entity != null && entity.Type == EntityType.DialerBookmark)
            {
              button.IsEnabled = false;
            }
            // Enabled buttons get the underlined link template and the click handler; disabled
            // ones get the plain template and no handler.
            if (button.IsEnabled == true)
            {
              button.Template = FindResource("EntityLinkItemButton") as ControlTemplate;
              button.Click += new RoutedEventHandler(OnEntityLinkButtonClick);
            }
            else
            {
              button.Template = FindResource("EntityItemButton") as ControlTemplate;
            }

            paragraph.Inlines.Add(button);
            // The tooltip builder receives the entity's display name in place of the GUID.
            sb.Append(entityItem.Name);
          }
          else if (String.IsNullOrEmpty(text) == false)
          {
            paragraph.Inlines.Add(text);
            sb.Append(text);
            text = String.Empty;
          }
        }

        FlowDocument flowDocument = new FlowDocument(paragraph);
        m_text.Document = flowDocument;
        var tr = new TextRange(m_text.Document.ContentStart, m_text.Document.ContentEnd);
        // Centering the baseline of every inline lines up the embedded buttons with the
        // surrounding text.
        tr.ApplyPropertyValue(Inline.BaselineAlignmentProperty, BaselineAlignment.Center);

        if (sb.Length > 0)
        {
          ToolTip = sb.ToString();
        }
      }
      else if (String.IsNullOrEmpty(text))
      {
        m_text.Document = new FlowDocument();
        ToolTip = null;
      }
    }

    #endregion Private functions

    #region Methods

    /// <summary>
    /// Function called when the extension is attached to the Workspace.
    /// </summary>
    public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
    {
      // Setting Workspace triggers the same rebuild as a Text change, so text assigned before
      // Initialize is rendered at this point.
      Workspace = workspace;
    }

    #endregion Methods
  }
}
