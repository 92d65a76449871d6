/*
 * A dialog that collects a title, category, rich-text description, date, optional location and a
 * list of referenced entities, then saves them as a new incident or as changes to an existing one
 * through the proxy's incident manager. Callers pick one Initialize overload to seed it from an
 * alarm, a set of alarms, an event, an existing incident, a reference list or plugin attachment
 * data. Each overload calls Initialize(IWorkspace), which builds one view per registered incident
 * plugin and loads the categories. The reference list and the plugin views are kept in step by
 * UpdatePluginReferences and OnPluginViewReferencesChange, with m_isUpdatingReferences stopping
 * them from feeding back into each other. User edits mark the dialog dirty only while
 * m_isInitializing is false, and the create buttons lead to CreateIncident, which saves, may email
 * recipients, and closes the window.
 */
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace;
using Lantedor.Workspace.Components;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace.Interfaces;
using Lantedor.Geometry;
using Lantedor.Epsilon.Common.Interfaces.Alarms;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Themes;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.Incidents {
	/// <summary>
	/// Interaction logic for CreateIncidentDlg.xaml
	/// </summary>

	public partial class CreateIncidentDlg : WorkspaceWindow {
		#region Dependency Property

		/// <summary>
		/// Defaults to false; Initialize(IWorkspace) sets it from the SendEmail privilege and only
		/// when the dialog is not read-only.
		/// </summary>
		public static readonly DependencyProperty CanCreateAndNotifyProperty = DependencyProperty.Register("CanCreateAndNotify", typeof(bool), typeof(CreateIncidentDlg), new PropertyMetadata(false));
		/// <summary>
		/// Defaults to false; UpdateCanExport sets it to true when at least one plugin view reports
		/// CanExport.
		/// </summary>
		public static readonly DependencyProperty CanCreateAndExportProperty = DependencyProperty.Register("CanCreateAndExport", typeof(bool), typeof(CreateIncidentDlg), new PropertyMetadata(false));
		/// <summary>
		/// Defaults to true and has a public setter, so callers can change it before showing the
		/// dialog.
		/// </summary>
		public static readonly DependencyProperty IsCancelAllowedProperty = DependencyProperty.Register("IsCancelAllowed", typeof(bool), typeof(CreateIncidentDlg), new PropertyMetadata(true));
		public static readonly DependencyProperty IsMandatoryProperty = DependencyProperty.Register("IsMandatory", typeof(bool), typeof(CreateIncidentDlg));
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(CreateIncidentDlg));
		public static readonly DependencyProperty IsSelectionProperty = DependencyProperty.Register("IsSelection", typeof(bool), typeof(CreateIncidentDlg));
		public static readonly DependencyProperty IsTitleValidProperty = DependencyProperty.Register("IsTitleValid", typeof(bool), typeof(CreateIncidentDlg));
		/// <summary>
		/// A null value means CreateIncident leaves the incident's latitude and longitude
		/// untouched.
		/// </summary>
		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(Coordinate?), typeof(CreateIncidentDlg), new PropertyMetadata(null));
		/// <summary>
		/// Defaults to DateTime.MinValue, which SendIncidentByEmail treats as "no date" and leaves
		/// out of the message; the constructor replaces it with the current UTC time.
		/// </summary>
		public static readonly DependencyProperty TimestampProperty = DependencyProperty.Register("Timestamp", typeof(DateTime), typeof(CreateIncidentDlg), new PropertyMetadata(DateTime.MinValue));
		/// <summary>
		/// Becomes true once ShowIncidentPlugins has displayed at least one plugin view, and
		/// nothing in this class sets it back to false.
		/// </summary>
		public static readonly DependencyProperty PluginsShownProperty = DependencyProperty.Register("PluginsShown", typeof(bool), typeof(CreateIncidentDlg));
		#endregion

		#region Properties

		public bool CanCreateAndNotify {
			get { return (bool)GetValue(CanCreateAndNotifyProperty); }
			private set { SetValue(CanCreateAndNotifyProperty, value); }
		}

		public bool CanCreateAndExport {
			get { return (bool)GetValue(CanCreateAndExportProperty); }
			private set { SetValue(CanCreateAndExportProperty, value); }
		}

		/// <summary>
		/// True only after Initialize(workspace, incident) has stored an incident; CreateIncident
		/// then updates that incident instead of creating a new one.
		/// </summary>
		public bool EditionMode {
			get { return m_incident != null; }
		}

		/// <summary>
		/// Set to the incident's Guid by CreateIncident after the save attempt, whether or not the
		/// save succeeded; it stays empty when a new incident could not be created.
		/// </summary>
		public Guid IncidentId { get; private set; }

		public bool IsCancelAllowed {
			get { return (bool)GetValue(IsCancelAllowedProperty); }
			set { SetValue(IsCancelAllowedProperty, value); }
		}

		public bool IsMandatory {
			get { return (bool)GetValue(IsMandatoryProperty); }
			set { SetValue(IsMandatoryProperty, value); }
		}

		/// <summary>
		/// Only the incident overload sets it, before calling Initialize(IWorkspace), because that
		/// method reads it to compute CanCreateAndNotify.
		/// </summary>
		public bool IsReadOnly {
			get { return (bool)GetValue(IsReadOnlyProperty); }
			private set { SetValue(IsReadOnlyProperty, value); }
		}

		public bool IsSelection {
			get { return (bool)GetValue(IsSelectionProperty); }
			private set { SetValue(IsSelectionProperty, value); }
		}

		/// <summary>
		/// Recomputed by Validate on every title change; a title that is empty or only whitespace
		/// gives false.
		/// </summary>
		public bool IsTitleValid {
			get { return (bool)GetValue(IsTitleValidProperty); }
			private set { SetValue(IsTitleValidProperty, value); }
		}

		public Coordinate? Location {
			get { return (Coordinate?)GetValue(LocationProperty); }
			set { SetValue(LocationProperty, value); }
		}

		public DateTime Timestamp {
			get { return (DateTime)GetValue(TimestampProperty); }
			private set { SetValue(TimestampProperty, value); }
		}

		public bool PluginsShown {
			get { return (bool)GetValue(PluginsShownProperty); }
			private set { SetValue(PluginsShownProperty, value); }
		}

		#endregion

		#region Members

		/// <summary>
		/// Once plugin views are shown, ShowIncidentPlugins applies these minimum sizes and this
		/// width so the plugin column has room beside the incident fields.
		/// </summary>
		private const double DialogMinHeightPluginDisplayed = 500;
		private const double DialogMinWidthPluginDisplayed = 650;
		private const double DialogWidthPluginDisplayed = 1055;
		/// <summary>
		/// HTML line break used as the line separator in the email body; it is also stripped from
		/// the description text before that text is stored or handed to plugins.
		/// </summary>
		private const string NewLine = "<br/>";

		/// <summary>
		/// Filled by the Create and notify entity browser; SendIncidentByEmail returns without
		/// sending when this collection is empty.
		/// </summary>
		private readonly ObservableCollection<EntityItem> m_recipients = new ObservableCollection<EntityItem>();
		/// <summary>
		/// Bound to the references list view in the constructor; CreateIncident copies it into the
		/// incident's References, and UpdatePluginReferences pushes it to every plugin view.
		/// </summary>
		private readonly ObservableCollection<EntityItem> m_references = new ObservableCollection<EntityItem>();
		private int m_alarmInstanceId;
		/// <summary>
		/// Initialize(IWorkspace) adds the current user; the alarm, incident, reference and
		/// attachment overloads clear it again, and the event overload replaces it with the
		/// caller's list. CreateIncident saves it as the incident's EventEntities.
		/// </summary>
		private List<Guid> m_eventEntities = new List<Guid>();
		/// <summary>
		/// Attachment data and its data type, set by the attachment overload before
		/// Initialize(IWorkspace) runs, so CreateIncidentPlugins can give the data to the plugin
		/// with a matching IncidentDataType.
		/// </summary>
		private List<IncidentDataEntry> m_attachmentData;
		private string m_attachmentType;
		private EventType m_eventType;
		/// <summary>
		/// When it is not Guid.Empty, CreateIncident stores m_alarmInstanceId as the AlarmInstance
		/// of a new incident.
		/// </summary>
		private Guid m_guidAlarm;
		private Guid m_guidSource;
		private readonly List<IIncidentPluginView> m_incidentPluginViews = new List<IIncidentPluginView>();
		private IIncident m_incident;
		/// <summary>
		/// Set while UpdatePluginReferences assigns references to a view, so the view's
		/// ReferencesChange event does not rebuild m_references during that assignment.
		/// </summary>
		private bool m_isUpdatingReferences = false;
		/// <summary>
		/// Set by FireConfigurationChanged or by non-empty attachment data; when it is set, Cancel
		/// asks before closing.
		/// </summary>
		private bool m_isDirty;
		/// <summary>
		/// While true, FireConfigurationChanged ignores changes, so text and selection events
		/// raised by the code itself during setup do not mark the dialog dirty.
		/// </summary>
		private bool m_isInitializing;

		#endregion

		#region Constructors

		public CreateIncidentDlg() {
			// The flag is set before InitializeComponent so change events raised while the XAML
			// loads are not counted as user edits.
			m_isInitializing = true;
			InitializeComponent();
			// The list view is bound directly to m_references, so adds and removes on the
			// collection appear without further code.
			m_lvReferences.DataContext = m_references;
			m_lvReferences.ItemsSource = m_references;
			m_createButtonContextMenu.DataContext = this;

			// Fix copy/paste bug
			m_tbDescription.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanExecutePaste));

			m_tbTitle.Focus();
			FlowDirection = TLanguage.CultureFlowDirection;
			// A default that most Initialize overloads replace with the alarm, event or incident
			// time.
			Timestamp = DateTime.UtcNow;
			// The date picker cannot go past the local time at which the dialog was constructed.
			m_incidentDateTime.MaxDate = DateTime.Now;
			m_isInitializing = false;
		}

		/// <summary>
		/// Accepts a Windows Forms owner and sets it as the native owner through
		/// WindowInteropHelper; a null owner leaves the window without an owner.
		/// </summary>
		public CreateIncidentDlg(System.Windows.Forms.IWin32Window owner) : this() {
			if (owner == null)
				return;

			var windowHandler = new WindowInteropHelper(this);
			windowHandler.Owner = owner.Handle;
		}

		#endregion

		public void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e) {
			// Paste is enabled only when the clipboard holds text; the event is marked handled and
			// routing stops, so no other handler decides for the description box.
			e.CanExecute = Clipboard.ContainsText();
			e.ContinueRouting = false;
			e.Handled = true;
		}

		public void OnPaste(object sender, ExecutedRoutedEventArgs e) {
			m_tbDescription.Paste();
		}

		#region Event Handling

		#region Private

		/// <summary>
		/// Opens an entity browser limited to referencable types, with the current references
		/// excluded so the same entity cannot be added twice. Selected entities the entity manager
		/// cannot resolve are skipped. After a confirmed selection the plugin views get the new
		/// list and the dialog is marked dirty; cancelling the browser changes nothing.
		/// </summary>
		private void OnButtonAddReferenceClick(object sender, RoutedEventArgs e) {
			using (var browser = new EntityBrowserDlg()) {
				browser.Initialize(Workspace);
				browser.Owner = this;
				browser.ActionText = TLanguage.GetString(15); //Add reference
				browser.EntityTypes.Clear();
				browser.EntityTypes.AddRange(GlobalTypes.ReferencableEntityTypes);

				foreach (var reference in m_references) {
					browser.ExcludedEntities.Add(reference.Guid);
				}

				bool? showDialog = browser.ShowDialog();
				if (showDialog == true) {
					foreach (var guid in browser.SelectedEntities) {
						var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
						if (entity != null) {
							m_references.Add(new EntityItem(Proxy, entity));
						}
					}
					UpdatePluginReferences();
					FireConfigurationChanged();
				}
			}
		}

		private void OnButtonCancelClick(object sender, RoutedEventArgs e) {
			// Asks only when there are unsaved changes; if the answer's Input is MarginTrue the
			// dialog stays open, and any other answer closes it.
			if (m_isDirty) {
				var result = EmoMessageBox.Show(TLanguage.GetString(13639), string.Empty, TLanguage.GetString(305), TLanguage.GetString(18), EmoMessageBoxImage.Question, EmoMessageBoxInput.MarginTrue);
				if (result.Input == EmoMessageBoxInput.MarginTrue) {
					return;
				}
			}

			Close();
		}

		/// <summary>
		/// Determines whether [is recipient email valid] [the specified GUID].
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <returns><c>true</c> if [is recipient email valid] [the specified GUID]; otherwise, <c>false</c>.</returns>
		protected bool IsRecipientEmailValid(Guid guid) {
			// Returns false only when the GUID resolves to an application user, cardholder, user
			// group or cardholder group whose EmailAddress is null or empty. A missing workspace
			// or proxy, an unknown GUID, or any other entity type counts as valid.
			if (Workspace == null || Workspace.Proxy == null)
				return true;

			var isValid = true;

			var entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(guid);

			if (entity == null)
				return true;

			switch (entity.Type) {
				case EntityType.ApplicationUser:
					var user = Workspace.Proxy.EntityManager.GetEntity<IBOUser>(guid);
					if ((user != null) && (string.IsNullOrEmpty(user.EmailAddress))) {
						isValid = false;
					}
					break;
				case EntityType.Cardholder:
					var cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
					if ((cardholder != null) && (string.IsNullOrEmpty(cardholder.EmailAddress))) {
						isValid = false;
					}
					break;
				case EntityType.UserGroup:
					var usergroup = Workspace.Proxy.EntityManager.GetEntity<IBOUserGroup>(guid);
					if ((usergroup != null) && (string.IsNullOrEmpty(usergroup.EmailAddress))) {
						isValid = false;
					}
					break;
				case EntityType.CardholderGroup:
					var group = Workspace.Proxy.EntityManager.GetEntity<IBOCardholderGroup>(guid);
					if ((group != null) && (string.IsNullOrEmpty(group.EmailAddress))) {
						isValid = false;
					}
					break;
				default:
					break;
			}
			return isValid;
		}

		/// <summary>
		/// Offers only users and user groups; ValidateSelection rejects the whole selection as soon
		/// as one chosen entity has no email address. Confirmed entities become recipients and the
		/// incident is saved with notification. Cancelling the browser neither saves nor closes the
		/// dialog.
		/// </summary>
		private void OnButtonCreateAndNotifyClick(object sender, RoutedEventArgs e) {
			using (var browser = new EntityBrowserDlg()) {
				browser.Initialize(Workspace);
				browser.Owner = this;
				browser.ActionText = EditionMode ? TLanguage.GetString(10154)/*Update and notify*/ : TLanguage.GetString(10106)/*Create and notify*/;
				browser.EntityTypes.Add(EntityType.ApplicationUser);
				browser.EntityTypes.Add(EntityType.UserGroup);
				browser.ValidateSelection += (o, args) => {
					var saveButton = (o as EntityBrowserDlg).SelectedEntities;
					var valid = true;
					foreach (Guid guid in saveButton) {
						if (!(IsRecipientEmailValid(guid))) {
							valid = false;
							break;
						}
					}
					args.Value = valid;
				};
				var showDialog = browser.ShowDialog();
				if (showDialog == true) {
					foreach (var guid in browser.SelectedEntities) {
						var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
						if (entity != null) {
							m_recipients.Add(new EntityItem(Proxy, entity));
						}
					}
					CreateIncident(true);
				}
			}
		}

		private void OnButtonCreateAndExportClick(object sender, RoutedEventArgs e) {
			// Exports run in plugin order and stop at the first one whose Export returns false;
			// the incident is created only when no export failed. For example, if the first
			// exporter succeeds and the second fails, the first export has already run but no
			// incident is saved.
			var hasError = false;
			foreach (var incidentPluginView in m_incidentPluginViews) {
				if (incidentPluginView.CanExport) {
					hasError = !incidentPluginView.Export();
					if (hasError) {
						break;
					}
				}
			}

			if (!hasError) {
				CreateIncident(false);
			}
		}

		private void OnButtonCreateClick(object sender, RoutedEventArgs e) {
			CreateIncident(false);
		}

		private void OnButtonRemoveReferenceClick(object sender, RoutedEventArgs e) {
			// The selection is copied into an array first, because removing items from
			// m_references changes SelectedItems and would break enumeration over it.
			var array = new object[m_lvReferences.SelectedItems.Count];
			m_lvReferences.SelectedItems.CopyTo(array, 0);

			foreach (EntityItem item in array) {
				m_references.Remove(item);
			}

			UpdatePluginReferences();
			FireConfigurationChanged();
		}

		/// <summary>
		/// Shows the plugin views on request, then recenters the window because ShowIncidentPlugins
		/// has just widened it.
		/// </summary>
		private void OnButtonMoreClick(object sender, RoutedEventArgs e) {
			ShowIncidentPlugins();
			this.CenterInOwnerScreen();
		}

		/// <summary>
		/// After the category manager closes with OK the list is reloaded; LoadIncidentCategories
		/// keeps the current selection when it can.
		/// </summary>
		private void OnManageCategoriesItemClicked(object sender, MouseButtonEventArgs e) {
			using (var manageCategories = new ManageIncidentCategoriesDlg()) {
				manageCategories.Initialize(Workspace);
				var showDialog = manageCategories.ShowDialog();
				if (showDialog == true) {
					LoadIncidentCategories();
				}
			}
		}

		private void OnPluginViewReferencesChange(object sender, EventArgs e) {
			// Skipped while UpdatePluginReferences is assigning references, otherwise each
			// assignment would rebuild the list it came from.
			if (m_isUpdatingReferences)
				return;

			// Rebuilds the references as the union of every plugin view's references, with each
			// GUID kept once and GUIDs that do not resolve to an entity dropped. For example,
			// views holding {A, B} and {B, C} give A, B, C.
			m_references.Clear();
			foreach (var incidentPluginView in m_incidentPluginViews) {
				foreach (var reference in incidentPluginView.References) {
					var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(reference);
					if (boEntity != null && m_references.All(x => x.Guid != reference)) {
						m_references.Add(new EntityItem(Proxy, reference));
					}
				}
			}
		}

		/// <summary>
		/// A plugin's data may change whether it can export, so the export flag is recomputed
		/// before the dialog is marked dirty.
		/// </summary>
		private void OnPluginViewIncidentDataChanged(object sender, EventArgs e) {
			UpdateCanExport();
			FireConfigurationChanged();
		}

		private void OnTextDescriptionSelectionChanged(object sender, RoutedEventArgs e) {
			// True while the description has a non-empty text selection.
			IsSelection = !string.IsNullOrEmpty(m_tbDescription.Selection.Text);
		}

		private void OnTitleTextChanged(object sender, TextChangedEventArgs e) {
			// Every plugin view gets the new title, then title validity is recomputed.
			foreach (var incidentPluginView in m_incidentPluginViews) {
				incidentPluginView.IncidentName = m_tbTitle.Text;
			}

			Validate();
			FireConfigurationChanged();
		}

		private void OnTextDescriptionChanged(object sender, TextChangedEventArgs e) {
			foreach (var incidentPluginView in m_incidentPluginViews) {
				// The whole document's plain text is read again for each plugin view; when there
				// are no plugin views, nothing is read and only the dirty flag changes.
				var range = new TextRange(m_tbDescription.Document.ContentStart, m_tbDescription.Document.ContentEnd);
				string incidentDescription = range.Text;
				//trim-up the string since we always have <br/> \r\n at the end of the document.
				incidentDescription = incidentDescription.Replace(NewLine, "").Trim();

				incidentPluginView.IncidentDescription = incidentDescription;
			}

			FireConfigurationChanged();
		}

		private void OnRichTextBoxLostFocus(object sender, RoutedEventArgs e) {
			// Marking LostFocus as handled stops it from bubbling from the description box to its
			// parent elements.
			e.Handled = true;
		}

		private void OnCategorySelectionChanged(object sender, SelectionChangedEventArgs e) {
			FireConfigurationChanged();
		}

		#endregion Private

		#endregion Event Handling

		#region Public

		/// <summary>
		/// Initialize with a workspace
		/// </summary>
		/// <param name="workspace"></param>
		public override void Initialize(IWorkspace workspace) {
			// A null workspace throws at once, before any state changes.
			if (workspace == null)
				throw new ArgumentNullException();

			base.Initialize(workspace);

			// The date converter in the window resources gets the workspace's time zone service,
			// if the converter is present.
			var converter = Resources["DateTimeToStringConverter"] as DateTimeToStringConverter;
			if (converter != null) {
				converter.TimeZoneService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<ITimeZoneService>();
			}

			m_lvReferences.Initialize(Workspace);
			m_eventEntities.Add(Proxy.CurrentUserGuid); // add current user ID by default as event entity
			// Relies on IsReadOnly having been set beforehand, which the incident overload does
			// before calling this method.
			CanCreateAndNotify = Workspace.Privileges.HasPrivilege(Privilege.SendEmail) && !IsReadOnly;

			// Reads m_incident, m_attachmentType and m_attachmentData, so the overloads that use
			// them must set them before calling this method.
			CreateIncidentPlugins(m_incident, m_attachmentType, m_attachmentData);
			UpdateCanExport();
			LoadIncidentCategories();
		}

		/// <summary>
		/// Initialize with a workspace and alarm item
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="alarm"></param>
		/// <param name="source"></param>
		/// <param name="instanceId"></param>
		/// <param name="timestamp"></param>
		public void Initialize(IWorkspace workspace, Guid alarm, Guid source, int instanceId, DateTime timestamp) {
			// The flag is set before the base setup so that setup, and the reference additions
			// below, do not mark the dialog dirty.
			m_isInitializing = true;
			Initialize(workspace);

			m_eventEntities.Clear();
			m_guidAlarm = alarm;
			m_guidSource = source;
			m_alarmInstanceId = instanceId;
			Timestamp = timestamp;

			// The alarm and its source entity each become a reference when they resolve, and the
			// plugin views are then told about them.
			var boAlarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarm);
			if (boAlarm != null) {
				m_references.Add(new EntityItem(Proxy, boAlarm));
			}

			var boSource = Proxy.EntityManager.GetEntity<IBOEntity>(source);
			if (boSource != null) {
				m_references.Add(new EntityItem(Proxy, boSource));
			}

			UpdatePluginReferences();

			// Appends the alarm label and instance number to the title, for example instance 42
			// gives "<title> (<alarm label> #42)".
			Title = string.Format("{0} ({1} #{2})", Title, TLanguage.GetString(1374) /*Alarm*/, instanceId);
			m_isInitializing = false;
		}

		/// <summary>
		/// Initialize with a workspace and alarm collection
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="alarmItems"></param>
		public void Initialize(IWorkspace workspace, List<AlarmItem> alarmItems) {
			// The alarm with the earliest EventTime supplies the alarm, source, instance id and
			// timestamp. For example, with event times 10:05, 09:50 and 10:20, the second alarm is
			// used. An empty list leaves these fields unchanged.
			m_isInitializing = true;
			Initialize(workspace);

			m_eventEntities.Clear();
			if (alarmItems.Any()) {
				var minEventTimeAlarm = alarmItems.FirstOrDefault(a => a.EventTime.Equals(alarmItems.Min(alarm => alarm.EventTime)));
				if (minEventTimeAlarm != null) {
					m_guidAlarm = minEventTimeAlarm.UniqueId;
					m_guidSource = minEventTimeAlarm.Source;
					m_alarmInstanceId = minEventTimeAlarm.Id;
					Timestamp = minEventTimeAlarm.EventTime;
				}
			}

			foreach (var alarmItem in alarmItems) {
				if (alarmItem != null) {
					var boAlarm = Proxy.EntityManager.GetEntity<IBOAlarm>(alarmItem.UniqueId);
					// Each alarm entity is added once, matched by EntityGuid, so repeated alarm
					// items yield one reference.
					if (boAlarm != null && m_references.All(r => r.Entity.EntityGuid != boAlarm.EntityGuid))
					{
						m_references.Add(new EntityItem(Proxy, boAlarm));
					}
				}
			}

			// The source added as a reference comes from the first item in the list, not from the
			// earliest alarm chosen above.
			var firstAlarmItem = alarmItems.FirstOrDefault();
			var boSource = firstAlarmItem != null ? Proxy.EntityManager.GetEntity<IBOEntity>(firstAlarmItem.Source) : null;
			if (boSource != null && m_references.All(r => r.Entity.EntityGuid != boSource.EntityGuid)) {
				m_references.Add(new EntityItem(Proxy, boSource));
			}

			UpdatePluginReferences();

			// With several alarms the title shows their count; with exactly one it shows that
			// alarm's Id, and an empty list leaves the title as it is.
			if (alarmItems.Count > 1) {
				Title = string.Format("{0} ({1} {2})", Title, alarmItems.Count, TLanguage.GetString(1375).ToLower() /*multiple alarms*/);
			}
			else if (alarmItems.Any()) {
				var alarmItem = alarmItems.FirstOrDefault();
				if (alarmItem != null) {
					Title = string.Format("{0} ({1} #{2})", Title, TLanguage.GetString(1374) /*Alarm*/, alarmItem.Id);
				}
			}
			m_isInitializing = false;
		}

		/// <summary>
		/// Initialize with a workspace and data
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="sourceId"></param>
		/// <param name="eventType"></param>
		/// <param name="timestamp"></param>
		/// <param name="references"></param>
		public void Initialize(IWorkspace workspace, Guid sourceId, EventType eventType, DateTime timestamp, List<Guid> references) {
			// Initializes from an event: the caller's list object itself becomes m_eventEntities,
			// while a deduplicated copy of it fills the reference list.
			m_isInitializing = true;
			Initialize(workspace);

			m_eventEntities.Clear();
			m_guidSource = sourceId;
			m_eventType = eventType;
			Timestamp = timestamp;
			m_eventEntities = references;

			// remove duplicates from references collection before adding them to the incident
			var collection = new HashSet<Guid>(references);
			m_references.Clear();
			foreach (var guid in collection) {
				var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
				if (entity != null) {
					m_references.Add(new EntityItem(Proxy, entity));
				}
			}

			UpdatePluginReferences();
			m_isInitializing = false;
		}

		/// <summary>
		/// Initialize with a workspace and incident
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="incident"></param>
		public void Initialize(IWorkspace workspace, IIncident incident) {
			// The incident, read-only state, source, timestamp and location are set before
			// Initialize(IWorkspace), because that method reads m_incident and IsReadOnly.
			if (incident == null)
				throw new ArgumentNullException("incident");

			m_isInitializing = true;
			IsReadOnly = !workspace.Privileges.HasPrivilege(Privilege.ModifyIncidents);
			m_incident = incident;
			m_guidSource = incident.Source;
			Timestamp = incident.Timestamp;

			var latitude  = incident.Latitude;
			var logitude = incident.Longitude;
			// A location is set only when both latitude and longitude are present.
			if (latitude != null && logitude != null)
			{
				Location = new Coordinate((double)latitude, (double)logitude);
			}
			
			Initialize(workspace);

			m_tbTitle.Text = incident.Title;
			if (!string.IsNullOrEmpty(incident.Category)) {
				// A category missing from the loaded list is added, so the incident's stored value
				// can still be selected.
				if (!m_cbCategory.Items.Contains(incident.Category)) {
					m_cbCategory.Items.Add(incident.Category);
				}

				m_cbCategory.SelectedValue = incident.Category;
			}

			m_eventEntities.Clear();

			// The description comes from the stored formatted text when LoadDocument accepts it,
			// otherwise from the plain notes.
			m_tbDescription.Document = LoadDocument(incident);

			m_references.Clear();
			foreach (var reference in incident.References) {
				var entity = Proxy.EntityManager.GetEntity<IBOEntity>(reference);
				if (entity != null) {
					m_references.Add(new EntityItem(Proxy, entity));
				}
			}

			UpdatePluginReferences();
			// Switches the title and button labels to edit or read-only wording now that
			// EditionMode and IsReadOnly are known.
			UpdateResources();
			m_isInitializing = false;
		}

		/// <summary>
		/// Initialize with a workspace and references
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="references"></param>
		public void Initialize(IWorkspace workspace, List<Guid> references) {
			m_isInitializing = true;
			Initialize(workspace);

			m_eventEntities.Clear();

			// remove duplicates from references collection before adding them to incident
			var collection = new HashSet<Guid>(references);
			m_references.Clear();
			foreach (var guid in collection) {
				var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
				if (entity != null) {
					m_references.Add(new EntityItem(Proxy, entity));
				}
			}

			UpdatePluginReferences();
			m_isInitializing = false;

		}

		/// <summary>
		/// Initialize with a workspace, references and timestamp
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="references"></param>
		/// <param name="timestamp"></param>
		public void Initialize(IWorkspace workspace, List<Guid> references, DateTime timestamp) {
			// The timestamp is applied after the reference setup, so it overrides any default set
			// during initialization.
			Initialize(workspace, references);

			Timestamp = timestamp;
		}

		/// <summary>
		/// Initialize with a workspace, attachment type and attachment data
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="attachmentType"></param>
		/// <param name="attachmentData"></param>
		public void Initialize(IWorkspace workspace, string attachmentType, List<IncidentDataEntry> attachmentData) {
			m_isInitializing = true;
			// Non-empty attachment data counts as unsaved work, so Cancel asks for confirmation
			// even before the user edits anything.
			if (attachmentData.Any()) {
				m_isDirty = true;
			}
			m_attachmentType = attachmentType;
			m_attachmentData = attachmentData;

			Initialize(workspace);

			m_eventEntities.Clear();
			m_isInitializing = false;

		}

		/// <summary>
		/// Marks the dialog dirty unless setup is running; nothing in this class clears m_isDirty
		/// again.
		/// </summary>
		private void FireConfigurationChanged() {
			if (m_isInitializing)
				return;

			m_isDirty = true;
		}

		#endregion Public

		#region Member functions

		#region Private

		/// <summary>
		/// Attaches to the action a ManualTrigger event whose source application and entity are the
		/// given GUIDs, stamped with the current UTC time, and gives the action the always-on
		/// schedule.
		/// </summary>
		private static void InitializeManualAction(RoutableAction objAction, Guid guidApp, Guid guidUser) {
			var objEvent = EventBuilder.Build(EventType.ManualTrigger, true);
			objEvent.SourceApplication = guidApp;
			objEvent.SourceEntity = guidUser;
			objEvent.Timestamp = DateTime.UtcNow;

			objAction.SourceEvent = objEvent;
			objAction.Schedule = Guids.AlwaysSchedule;
		}

		/// <summary>
		/// Loads the stored XAML only when IsFlowContentXaml accepts it and it parses to a
		/// FlowDocument. Rejected or unparsable text is traced, and the result falls back to a
		/// single paragraph holding the incident's plain Notes.
		/// </summary>
		private static FlowDocument LoadDocument(IIncident incident) {
			FlowDocument doc = null;
			var strFormatted = incident.FormattedText;

			if (!string.IsNullOrEmpty(strFormatted)) {
				try {
					if (IsFlowContentXaml(strFormatted)) {
						using (var xmlReader = XmlReader.Create(new StringReader(strFormatted), CreateXamlReaderSettings())) {
							doc = XamlReader.Load(xmlReader) as FlowDocument;
						}
					}
					else {
						ApplicationDiagnostic.TraceFormat("Unable to parse the incident's FlowDocument");
					}
				}
				catch (XamlParseException) {
					ApplicationDiagnostic.TraceFormat("Unable to parse the incident's FlowDocument");
				}
				catch (XmlException) {
					ApplicationDiagnostic.TraceFormat("Unable to parse the incident's FlowDocument");
				}
			}

			if (doc == null) {
				var par = new Paragraph();
				par.Inlines.Add(incident.Notes);
				doc = new FlowDocument(par);
			}

			return doc;
		}

		/// <summary>
		/// DTD content is ignored and no resolver is set, so the reader does not resolve external
		/// references while parsing.
		/// </summary>
		private static XmlReaderSettings CreateXamlReaderSettings() {
			return new XmlReaderSettings {
				DtdProcessing = DtdProcessing.Ignore,
				XmlResolver = null
			};
		}

		/// <summary>
		/// Checks every element before XAML loading. It returns false at the first element outside
		/// the presentation namespace, or whose type, taken before any dot so that a property
		/// element such as Paragraph.Foo checks Paragraph, is not allowed. It also returns false at
		/// the first attribute in a namespace other than the xmlns or xml ones, or at an unprefixed
		/// attribute whose value starts with "{" but not with the "{}" escape. Only a document that
		/// passes every check returns true.
		/// </summary>
		private static bool IsFlowContentXaml(string xaml) {
			const string presentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
			const string xmlnsNamespace = "http://www.w3.org/2000/xmlns/";
			const string xmlNamespace = "http://www.w3.org/XML/1998/namespace";

			using (var reader = XmlReader.Create(new StringReader(xaml), CreateXamlReaderSettings())) {
				while (reader.Read()) {
					if (reader.NodeType != XmlNodeType.Element)
						continue;

					if (reader.NamespaceURI != presentationNamespace)
						return false;

					var name = reader.LocalName;
					var dot = name.IndexOf('.');
					if (!IsFlowContentType(dot < 0 ? name : name.Substring(0, dot)))
						return false;

					// After the attributes are checked the reader is moved back to the element, so
					// the next Read continues from the right node.
					if (reader.MoveToFirstAttribute()) {
						do {
							var ns = reader.NamespaceURI;
							if (ns != string.Empty && ns != xmlnsNamespace && ns != xmlNamespace)
								return false;
							if (ns == string.Empty && reader.Value.StartsWith("{", StringComparison.Ordinal) && !reader.Value.StartsWith("{}", StringComparison.Ordinal))
								return false;
						} while (reader.MoveToNextAttribute());
						reader.MoveToElement();
					}
				}
			}

			return true;
		}

		private static bool IsFlowContentType(string name) {
			// Accepts FlowDocument, TableColumn and any TextElement subclass found under
			// System.Windows.Documents in FlowDocument's assembly; four further types are accepted
			// by their simple name alone.
			var type = typeof(FlowDocument).Assembly.GetType("System.Windows.Documents." + name, false);
			if (type != null && (type == typeof(FlowDocument) || type == typeof(TableColumn) || typeof(TextElement).IsAssignableFrom(type)))
				return true;

			return name == typeof(TextDecoration).Name
				|| name == typeof(TextDecorationCollection).Name
				|| name == typeof(Pen).Name
				|| name == typeof(SolidColorBrush).Name;
		}

		/// <summary>
		/// Saves the dialog's contents into the stored incident in edit mode, or into a newly
		/// created one otherwise. If a new incident cannot be created, the error is shown and the
		/// dialog closes without saving. Both the formatted XAML and a plain-text copy of the
		/// description are stored.
		/// </summary>
		private void CreateIncident(bool sendEmail) {
			IIncident incident;
			SystemError error;
			if (EditionMode) {
				incident = m_incident;
			}
			else {
				incident = Proxy.IncidentManager.CreateNewIncident(out error);
				if (incident == null || error != null) {
					EmoMessageBox.Show(TLanguage.GetString(4129), TLanguage.GetString(error.ResourceId),
						TLanguage.GetString(2322), EmoMessageBoxImage.Warning);

					// DialogResult is set only when the dialog runs modally, since WPF throws when
					// it is set on a window that was not opened with ShowDialog.
					if (ComponentDispatcher.IsThreadModal) {
						DialogResult = false;
					}
					Close();
					return;
				}
			}

			var doc = m_tbDescription.Document;
			incident.FormattedText = XamlWriter.Save(doc);
			TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
			string incidentDescription = range.Text;
			incidentDescription = incidentDescription.Replace(NewLine, "").Trim();
			incident.Notes = incidentDescription;
			incident.Source = m_guidSource;
			incident.EventEntities = new Collection<Guid>(m_eventEntities);
			incident.References.Clear();
			foreach (EntityItem item in m_references) {
				incident.References.Add(item.Guid);
			}

			// An incident with no references still gets one: its source entity.
			if (incident.References.Count == 0) {
				incident.References.Add(m_guidSource);
			}

			// The event type and alarm instance are written only when a new incident is created,
			// so editing never changes them.
			if (!EditionMode) {
				if (m_eventType != EventType.NotSpecified) {
					incident.Event = m_eventType;
				}
				if (m_guidAlarm != Guid.Empty) {
					incident.AlarmInstance = m_alarmInstanceId;
				}
			}

			foreach (var plugin in m_incidentPluginViews) {
				incident.SetAttachedData(plugin.IncidentDataType, plugin.IncidentData);
			}

			incident.Title = m_tbTitle.Text.Trim();
			// The placeholder first entry that LoadIncidentCategories adds is stored as an empty
			// category.
			incident.Category = m_cbCategory.Text == TLanguage.GetString(570) ? string.Empty : m_cbCategory.Text;

			// The picker value is tagged as local time before it is stored.
			var incidentDate = DateTime.SpecifyKind(m_incidentDateTime.Value, DateTimeKind.Local);
			incident.Timestamp = incidentDate;
			if (Location != null)
			{
				incident.Latitude = Location.Value.Latitude;
				incident.Longitude = Location.Value.Longitude;
			}

			Proxy.IncidentManager.SaveIncident(incident, out error);
			// After a successful save, plugins that ask for protection are protected, and the
			// notification email is sent when requested; on failure the error is shown and neither
			// happens.
			if (error == null) {
				foreach (IIncidentPluginView incidentPluginView in m_incidentPluginViews) {
					if (incidentPluginView.ShouldProtect) {
						incidentPluginView.Protect();
					}
				}
				if (sendEmail) {
					SendIncidentByEmail(incident.Notes);
				}

				if (ComponentDispatcher.IsThreadModal) {
					DialogResult = true;
				}
			}
			else {
				EmoMessageBox.Show(TLanguage.GetString(4129), TLanguage.GetString(error.ResourceId),
					TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
				if (ComponentDispatcher.IsThreadModal) {
					DialogResult = false;
				}
			}

			// The window closes on both success and failure, and Close leads to OnClosed, which
			// disposes it.
			IncidentId = incident.Guid;
			Close();
		}

		/// <summary>
		/// Registers the new view, subscribes to its reference and data events, and seeds it with
		/// the current title, timestamp, attached data and plain-text description.
		/// </summary>
		private IIncidentPluginView CreateView(IIncidentPlugin incidentPlugin, List<IncidentDataEntry> attachedData) {
			IIncidentPluginView incidentPluginView = incidentPlugin.CreateView();
			m_incidentPluginViews.Add(incidentPluginView);
			incidentPluginView.ReferencesChange += OnPluginViewReferencesChange;
			incidentPluginView.IncidentDataChanged += OnPluginViewIncidentDataChanged;
			incidentPluginView.IncidentName = m_tbTitle.Text;
			incidentPluginView.IncidentTime = Timestamp;
			incidentPluginView.IncidentData = attachedData;
			TextRange range = new TextRange(m_tbDescription.Document.ContentStart, m_tbDescription.Document.ContentEnd);
			string incidentDescription = range.Text;
			//trim-up the string since we always have <br/> \r\n at the end of the document.
			incidentDescription = incidentDescription.Replace(NewLine, "").Trim();
			incidentPluginView.IncidentDescription = incidentDescription;
			return incidentPluginView;
		}

		/// <summary>
		/// Creates one view for each component registered under the incident builder key. An
		/// existing incident supplies each plugin's data by its data type; otherwise only the
		/// plugin whose type matches attachmentType gets attachmentData.
		/// </summary>
		private void CreateIncidentPlugins(IIncident incident, string attachmentType, List<IncidentDataEntry> attachmentData) {
			var incidentPlugins = ((Lantedor.Workspace.IWorkspace)Workspace).Components[Components.IncidentBuilder];
			if (incidentPlugins != null && incidentPlugins.Count > 0) {
				IIncidentPluginView firstIncidentPluginViewWithData = null;
				foreach (var incidentBuilder in incidentPlugins) {
					IIncidentPlugin incidentPlugin = (IIncidentPlugin)incidentBuilder;

					List<IncidentDataEntry> attachedData = null;
					if (incident != null) {
						attachedData = incident.GetAttachedData(incidentPlugin.IncidentDataType);
					}
					else {
						if (attachmentType == incidentPlugin.IncidentDataType) {
							attachedData = attachmentData;
						}
					}

					IIncidentPluginView incidentPluginView = CreateView(incidentPlugin, attachedData);
					// The last view with data wins; if no view has data, the first plugin with
					// SupportedIncidentType None is chosen. For example, A (None, empty) is picked
					// first, then B (with data) replaces it and gets priority 0.
					if (!incidentPluginView.IsDataEmpty || (firstIncidentPluginViewWithData == null && incidentPlugin.SupportedIncidentType == IncidentType.None)) {
						firstIncidentPluginViewWithData = incidentPluginView;
					}
				}

				// The plugin area opens automatically only when a view was chosen; otherwise it
				// stays hidden until the More button is used.
				if (firstIncidentPluginViewWithData != null) {
					firstIncidentPluginViewWithData.DisplayPriority = 0;
					ShowIncidentPlugins();
				}
			}
		}

		/// <summary>
		/// Sorts the views by DisplayPriority, ascending. A single view is placed directly in the
		/// content host, while two or more each get their own tab. The plugin column then gets
		/// twice the width share, and the window is enlarged.
		/// </summary>
		private void ShowIncidentPlugins() {
			ListCollectionView incidentPluginViewsOrderded = new ListCollectionView(m_incidentPluginViews);
			incidentPluginViewsOrderded.SortDescriptions.Add(new SortDescription("DisplayPriority", ListSortDirection.Ascending));
			if (incidentPluginViewsOrderded.Count >= 1) {
				//1 should be shown
				if (incidentPluginViewsOrderded.Count == 1) {
					//show 1
					m_pluginControlHost.Visibility = Visibility.Visible;
					m_tabControlPlugins.Visibility = Visibility.Collapsed;
					m_pluginControlHost.Content = incidentPluginViewsOrderded.GetItemAt(0);
				}
				else {
					//show more
					m_pluginControlHost.Visibility = Visibility.Collapsed;
					m_tabControlPlugins.Visibility = Visibility.Visible;
					foreach (var item in incidentPluginViewsOrderded) {
						var incidenPluginView = item as IIncidentPluginView;
						TabItem tabItem = new TabItem();
						tabItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
						tabItem.Header = incidenPluginView.DisplayName;
						tabItem.Content = incidenPluginView;
						m_tabControlPlugins.Items.Add(tabItem);
					}
				}
				m_incidentPluginColumn.Width = new GridLength(2, GridUnitType.Star);
				MinHeight = DialogMinHeightPluginDisplayed;
				MinWidth = DialogMinWidthPluginDisplayed;
				Width = DialogWidthPluginDisplayed;
				PluginsShown = true;
			}
		}

		/// <summary>
		/// ORs CanExport across all views; with no views the result is false.
		/// </summary>
		private void UpdateCanExport() {
			bool canCreateAndExport = false;
			foreach (var incidentPluginView in m_incidentPluginViews) {
				canCreateAndExport |= incidentPluginView.CanExport;
			}
			CanCreateAndExport = canCreateAndExport;
		}

		/// <summary>
		/// Remembers the current selection, then refills the list with the unassigned placeholder
		/// followed by the configured categories. Without a proxy or system configuration, only the
		/// placeholder remains and the old selection is not restored; with no previous selection,
		/// the placeholder is selected.
		/// </summary>
		private void LoadIncidentCategories() {
			var value = m_cbCategory.SelectedValue;
			m_cbCategory.Items.Clear();
			m_cbCategory.Items.Add(TLanguage.GetString(570)/*Unassigned*/);
			if (Proxy == null)
				return;

			var systemConfig = Proxy.EntityManager.SystemConfiguration;
			if (systemConfig == null)
				return;

			var allIncidentCategories = systemConfig.GetIncidentCategories();
			if (allIncidentCategories != null) {
				foreach (var category in allIncidentCategories) {
					m_cbCategory.Items.Add(category);
				}
			}

			if (value != null) {
				m_cbCategory.SelectedValue = value;
			}
			else {
				m_cbCategory.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Builds an HTML-style message with &lt;br/&gt; breaks, containing the title, category,
		/// notes, and, when available, the event name and local date with the time zone name. It
		/// then lists source and event entities and references, and queues a SendEmailAction for
		/// the recipients inside an event transaction.
		/// </summary>
		private void SendIncidentByEmail(string sNotes) {
			if (m_recipients.Count == 0)
				return;

			var sb = new StringBuilder();
			sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(10095), NewLine);
			sb.AppendFormat("    {0}{1}{1}{1}", m_tbTitle.Text, NewLine); /*<1>Incident title</1>*/
			sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(10096), NewLine);  /*<2>Incident category</2>*/
			sb.AppendFormat("    {0}{1}{1}{1}", m_cbCategory.SelectedValue, NewLine);  /*<2>pedestrian</2>*/
			sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(2367), NewLine);   /*<3>Incident note</3>*/
			sb.AppendFormat("    {0}{1}{1}{1}", sNotes, NewLine);
			if (m_eventType != EventType.NotSpecified) {
				sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(2366), NewLine);    /*<4>Event</4>*/
				sb.AppendFormat("    {0}{1}{1}{1}", TLanguage.GetString(EventBuilder.GetName(m_eventType)), NewLine);
			}

			if (Timestamp != DateTime.MinValue) {
				var dateTime = Timestamp.ToLocalTime();
				sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(929), NewLine);    /*<5>Date & Time</5>*/
				sb.AppendFormat("    {0} {1} ({2}) {3}{3}{3}", dateTime.ToLongTimeString(), dateTime.ToShortDateString(), TimeZoneInfo.Local.StandardName, NewLine); /*<5>2:51:27 PM Tuesday 10/12/2010</5>*/
			}

			var tmpList = new List<Guid>();
			tmpList.AddRange(m_eventEntities);
			tmpList.Add(m_guidAlarm);
			tmpList.Add(m_guidSource);

			// Removes later duplicates, starting from the end of the list; for example [U, A, U]
			// becomes [U, A] at i = 0, keeping first-occurrence order.
			for (int i = 0; i < tmpList.Count; i++) {
				var index = tmpList.LastIndexOf(tmpList[i]);
				while (index != i) {
					tmpList.RemoveAt(index);
					index = tmpList.LastIndexOf(tmpList[i]);
				}
			}

			if (tmpList.Count > 0) {
				sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(2368), NewLine); /*<6>Source & Event entities</6>*/
				foreach (var item in tmpList) {
					var entity = Proxy.EntityManager.GetEntity<IBOEntity>(item);
					if (entity != null) {
						// The {0,-64} format left-aligns each entity name in a 64-character field,
						// so the type labels line up.
						sb.AppendFormat("    {0,-64} ({1}){2}", Proxy.EventManager.GetEventSourceName(item), TLanguage.GetString(GlobalTypes.GetEntityDefinition(entity.Type).NameResourceID), NewLine); /*<6>Main parking lot entrance(Area)</6>*/
					}
				}
				sb.AppendLine();
				sb.AppendLine();
			}

			if (m_references.Count > 0) {
				sb.AppendFormat("{0}{1}{1}", TLanguage.GetString(2240), NewLine); /*<7>Reference entities</7>*/
				foreach (var item in m_references) {
					var entity = Proxy.EntityManager.GetEntity<IBOEntity>(item.Guid);
					if (entity != null) {
						sb.AppendFormat("    {0,-64} ({1}){2}", entity.Name, TLanguage.GetString(GlobalTypes.GetEntityDefinition(entity.Type).NameResourceID), NewLine); /*<7>Main parking lot entrance(Area)</7>*/
					}
				}
				sb.AppendLine();
				sb.AppendLine();
			}

			SendEmailAction emailAction = new SendEmailAction();
			InitializeManualAction(emailAction, Proxy.ApplicationGuid, Proxy.CurrentUserGuid);

			foreach (var recipient in m_recipients) {
				emailAction.EmailRecipients.Add(recipient.Guid);
			}

			emailAction.Subject = string.Format("{0} - {1}", TTrademark.GetString(22), TLanguage.GetString(2342) /*Incident notification*/);
			emailAction.Message = sb.ToString();
			emailAction.HandledByClient = false;
			var transaction = Proxy.EventManager.BeginEventTransaction();
			Proxy.EventManager.AddAction(transaction, emailAction, false);
			Proxy.EventManager.EndEventTransaction(transaction);
		}

		/// <summary>
		/// Each view gets its own new list of the current reference GUIDs; the flag is reset in
		/// finally, so an exception from a view's setter cannot leave reference events ignored.
		/// </summary>
		private void UpdatePluginReferences() {
			//update plugins with and incident references for filtering purposes
			foreach (var incidentPluginView in m_incidentPluginViews) {
				var references = new List<Guid>();
				foreach (var entityItem in m_references) {
					references.Add(entityItem.Guid);
				}
				try
				{
					m_isUpdatingReferences = true;
					incidentPluginView.References = references;
				}
				finally
				{
					m_isUpdatingReferences = false;
				}

			}
		}


		/// <summary>
		/// Read-only edit mode clears the title and only relabels the cancel button; editable and
		/// create modes set the title, the create button and the two menu headers, which end with
		/// an ellipsis.
		/// </summary>
		private void UpdateResources() {
			if (EditionMode) {
				if (IsReadOnly) {
					Title = string.Empty;
					// Close or Cancel button
					m_btnCancel.Content = TLanguage.GetString(19);
				}
				else {
					Title = TLanguage.GetString(2246);
					m_btnCreate.Content = TLanguage.GetString(3340);
					m_btnCreateAndNotify.Header = TLanguage.GetString(10154) + AppearanceManager.LabelEllipsisDelimiter;
					m_btnCreateAndExport.Header = TLanguage.GetString(11066) + AppearanceManager.LabelEllipsisDelimiter;

				}
			}
			else {
				Title = TLanguage.GetString(2245);
				m_btnCreate.Content = TLanguage.GetString(1692);
				m_btnCreateAndNotify.Header = TLanguage.GetString(10106) + AppearanceManager.LabelEllipsisDelimiter;
				m_btnCreateAndExport.Header = TLanguage.GetString(11065) + AppearanceManager.LabelEllipsisDelimiter;
			}
		}

		private void Validate() {
			// Whitespace-only titles count as invalid because the text is trimmed before the
			// check.
			IsTitleValid = !string.IsNullOrEmpty(m_tbTitle.Text.Trim());
		}

		#endregion Private
		
		#endregion Member functions

		#region IDisposable
		/// <summary>
		/// Disposes the reference list view, unsubscribes from each plugin view's events and
		/// disposes the view, then clears the view list.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (m_lvReferences != null) {
					m_lvReferences.Dispose();
					m_lvReferences = null;
				}

				foreach (var incidentPluginView in m_incidentPluginViews) {
					incidentPluginView.ReferencesChange -= OnPluginViewReferencesChange;
					incidentPluginView.IncidentDataChanged -= OnPluginViewIncidentDataChanged;
					incidentPluginView.Dispose();
					m_pluginControlHost.Content = null;
				}

				m_incidentPluginViews.Clear();
			}

			base.Dispose(disposing);
		}
		#endregion IDisposable

		protected override void OnClosed(EventArgs e) {
			// Disposing on close releases the plugin views and the reference list, so a closed
			// dialog is not meant to be shown again.
			Dispose();
			base.OnClosed(e);
		}
	}
}
