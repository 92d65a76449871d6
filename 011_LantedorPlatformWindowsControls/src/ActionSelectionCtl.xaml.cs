/*
 * Lets the user pick an action type from a list and shows the matching configuration control below
 * it. Initialize stores the workspace and usage, subscribes to the proxy's LoggedOn event and
 * fills the list; the list is rebuilt on each log-on. Changing SelectedActionTypeItem disposes the
 * previous configuration control and asks the action service for a new one. If the current action
 * has another type, a fresh action is built. The new control's Modified event is wired so that
 * edits refresh the warnings and surface as ActionModified. UpdateAction and UpdateSource let the
 * host push in an existing action or a new event source.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Windows.Data.Actions;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using System.ComponentModel;

namespace Lantedor.Platform.Windows.Controls;

/// <summary>
/// Interaction logic for ActionSelectionCtl.xaml
/// </summary>
public partial class ActionSelectionCtl : UserControl, IDisposable
{
	/// <summary>
	/// Backing store for ActionItems; only FillActionsList fills it, and outside code sees it
	/// through the read-only wrapper.
	/// </summary>
	private readonly SortableObservableCollection<ActionTypeItem> m_actionItems = new SortableObservableCollection<ActionTypeItem>();

	/// <summary>
	/// Backing store for WarningMessages, rebuilt by UpdateWarningMessages.
	/// </summary>
	private readonly ObservableCollection<string> m_warningMessages = new ObservableCollection<string>();

	/// <summary>
	/// Configuration control currently placed in m_configCtlPresenter; it is replaced on each
	/// selection change and released in Dispose.
	/// </summary>
	private IActionConfigCtl m_actionCtl;

	private ActionUsage m_actionUsage;

	private bool m_persistedHotAction;

	/// <summary>
	/// Remembered from FillActionsList so that UpdateSource can switch the ThreatLevelSet entry off
	/// or on; null if that type was never listed.
	/// </summary>
	private ActionTypeItem m_setThreatLevelItem;

	public static readonly DependencyProperty ActionTypeProperty = DependencyProperty.Register("ActionType", typeof(ActionType), typeof(ActionSelectionCtl), new PropertyMetadata(ActionType.Unknown));

	public static readonly DependencyProperty DisplayEmailNotConfiguredMessageProperty = DependencyProperty.Register("DisplayEmailNotConfiguredMessage", typeof(bool), typeof(ActionSelectionCtl), new PropertyMetadata(false));

	/// <summary>
	/// Changing IsCompact switches the first grid row between automatic and star sizing.
	/// </summary>
	public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(ActionSelectionCtl), new PropertyMetadata(false, OnPropertyIsCompactChanged));

	/// <summary>
	/// Each change of the selected item runs OnSelectedActionTypeItemChanged, which swaps the
	/// configuration control.
	/// </summary>
	public static readonly DependencyProperty SelectedActionTypeItemProperty = DependencyProperty.Register("SelectedActionTypeItem", typeof(ActionTypeItem), typeof(ActionSelectionCtl), new PropertyMetadata(null, OnPropertySelectedActionTypeItemChanged));

	/// <summary>
	/// Holds the formatted names of recipients the logged-on user lacks access levels for, or an
	/// empty string when there are none.
	/// </summary>
	private static readonly DependencyProperty MissingPrivilegesErrorProperty = DependencyProperty.Register("MissingPrivilegesError", typeof(string), typeof(ActionSelectionCtl), new PropertyMetadata(string.Empty));

	public RoutableAction Action { get; private set; }

	public ReadOnlyObservableCollection<ActionTypeItem> ActionItems { get; }

	public ActionType ActionType
	{
		get
		{
			return (ActionType)GetValue(ActionTypeProperty);
		}
		set
		{
			SetValue(ActionTypeProperty, value);
		}
	}

	public EntityType ConditionalEntityType { get; set; }

	public bool DisplayEmailNotConfiguredMessage
	{
		get
		{
			return (bool)GetValue(DisplayEmailNotConfiguredMessageProperty);
		}
		set
		{
			SetValue(DisplayEmailNotConfiguredMessageProperty, value);
		}
	}

	/// <summary>
	/// True only when a configuration control exists, that control reports a valid state, and the
	/// logged-on user's access levels suffice for the current Action.
	/// </summary>
	public bool IsActionConfigCtlStateValid
	{
		get
		{
			if (m_actionCtl != null && m_actionCtl.IsStateValid)
			{
				return Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(Action);
			}
			return false;
		}
	}

	public bool IsCompact
	{
		get
		{
			return (bool)GetValue(IsCompactProperty);
		}
		set
		{
			SetValue(IsCompactProperty, value);
		}
	}

	public EntityType SourceEntityType { get; set; }

	public EventTypeData SourceEventType { get; set; }

	public ReadOnlyObservableCollection<string> WarningMessages { get; }

	private string MissingPrivilegesError
	{
		get
		{
			return (string)GetValue(MissingPrivilegesErrorProperty);
		}
		set
		{
			SetValue(MissingPrivilegesErrorProperty, value);
		}
	}

	private ActionTypeItem SelectedActionTypeItem
	{
		get
		{
			return (ActionTypeItem)GetValue(SelectedActionTypeItemProperty);
		}
		set
		{
			SetValue(SelectedActionTypeItemProperty, value);
		}
	}

	private IWorkspace Workspace { get; set; }

	public event EventHandler ActionModified;

	public ActionSelectionCtl()
	{
		// The read-only views wrap the private collections, so later changes to those collections
		// show through them.
		ActionItems = new ReadOnlyObservableCollection<ActionTypeItem>(m_actionItems);
		WarningMessages = new ReadOnlyObservableCollection<string>(m_warningMessages);
		InitializeComponent();
	}

	public void Dispose()
	{
		// LoggedOn is dropped first so a later log-on no longer refills the list; the
		// configuration control is then released the same way a selection change releases it.
		UnsubscribeProxy();
		if (m_actionCtl != null)
		{
			if (m_actionCtl is IDisposable)
			{
				((IDisposable)m_actionCtl).Dispose();
			}
			m_actionCtl.Modified -= OnActionConfigCtlModified;
			m_actionCtl = null;
			m_configCtlPresenter.Content = null;
		}
	}

	private static void OnPropertyIsCompactChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is ActionSelectionCtl actionSelectionCtl)
		{
			actionSelectionCtl.OnIsCompactChanged();
		}
	}

	private static void OnPropertySelectedActionTypeItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is ActionSelectionCtl actionSelectionCtl)
		{
			actionSelectionCtl.OnSelectedActionTypeItemChanged();
		}
	}

	private void OnActionConfigCtlModified(object sender, EventArgs e)
	{
		UpdateWarningMessages();
		OnActionModified();
	}

	private void OnActionModified()
	{
		if (this.ActionModified != null)
		{
			this.ActionModified(this, EventArgs.Empty);
		}
	}

	private void OnIsCompactChanged()
	{
		if (IsCompact)
		{
			m_firstRow.Height = GridLength.Auto;
		}
		else
		{
			m_firstRow.Height = new GridLength(1.0, GridUnitType.Star);
		}
	}

	/// <summary>
	/// The list depends on the logged-on user's access levels and privileges, so it is rebuilt with
	/// the usage stored by Initialize.
	/// </summary>
	private void OnProxyLoggedOn(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs e)
	{
		FillActionsList(m_actionUsage);
	}

	private void OnSelectedActionTypeItemChanged()
	{
		// A cleared selection maps to ActionType.Unknown, and the action service is still asked
		// for a control of that type.
		ActionType = ((SelectedActionTypeItem != null) ? SelectedActionTypeItem.ActionType : ActionType.Unknown);
		// The old control is disposed and unhooked before a new one is created, so only one
		// control feeds OnActionConfigCtlModified at a time.
		if (m_actionCtl != null)
		{
			if (m_actionCtl is IDisposable)
			{
				((IDisposable)m_actionCtl).Dispose();
			}
			m_actionCtl.Modified -= OnActionConfigCtlModified;
			m_actionCtl = null;
			m_configCtlPresenter.Content = null;
		}
		if (Workspace != null)
		{
			IActionService actionService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IActionService>();
			if (actionService != null)
			{
				m_actionCtl = actionService.CreateControl(ActionType);
				if (m_actionCtl != null)
				{
					// An action of the same type is kept with its settings, which is how
					// UpdateAction preserves a pushed action; otherwise a blank action of the
					// selected type replaces it and ActionModified is raised.
					if (Action == null || Action.ActionType != ActionType)
					{
						Action = ActionBuilder.Build(ActionType);
						OnActionModified();
					}
					// The handler is attached before Initialize, so any Modified raised during
					// initialization is already caught.
					m_actionCtl.Modified += OnActionConfigCtlModified;
					m_actionCtl.Initialize(Workspace, Action, m_actionUsage, m_persistedHotAction, SourceEntityType, SourceEventType, ConditionalEntityType);
					m_configCtlPresenter.Content = m_actionCtl;
				}
			}
		}
		// Runs even when no control was created, so the warnings always match the current Action.
		UpdateWarningMessages();
	}

	public void Initialize(IWorkspace workspace, ActionUsage actionUsage, bool persistedHotAction = false)
	{
		Workspace = workspace;
		m_actionUsage = actionUsage;
		m_persistedHotAction = persistedHotAction;
		SubscribeProxy();
		FillActionsList(actionUsage);
	}

	/// <summary>
	/// A null or Unknown action clears the selection. An action of the current type goes straight
	/// to the existing control without a rebuild. Any other type selects the matching list item,
	/// and the property callback then creates a new control that keeps this action because the
	/// types match. Setting null when the selection is already null is not a property change, so
	/// the callback does not run.
	/// </summary>
	public void UpdateAction(RoutableAction action)
	{
		Action = action;
		if (Action == null || Action.ActionType == ActionType.Unknown)
		{
			SelectedActionTypeItem = null;
		}
		else if (ActionType == Action.ActionType)
		{
			m_actionCtl?.UpdateAction(action);
		}
		else
		{
			bool found = false;
			foreach (ActionTypeItem actionItem in m_actionItems)
			{
				if (actionItem.ActionType == Action.ActionType)
				{
					SelectedActionTypeItem = actionItem;
					found = true;
					break;
				}
			}
			if (!found)
			{
				SelectedActionTypeItem = null;
			}
		}
	}

	public void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType, EntityType conditionalEntityType)
	{
		SourceEntityType = sourceEntityType;
		ConditionalEntityType = conditionalEntityType;
		SourceEventType = sourceEventType;
		if (m_actionCtl != null)
		{
			m_actionCtl.UpdateSource(SourceEntityType, SourceEventType, ConditionalEntityType);
		}
		// A null event leaves the ThreatLevelSet entry as it was.
		if (SourceEventType == null || m_setThreatLevelItem == null)
		{
			return;
		}
		// For threat-level changed or reset events, the ThreatLevelSet entry is switched off and,
		// if it is selected, the action is dropped, ActionModified is raised and the selection is
		// cleared; any other event switches the entry back on.
		if (SourceEventType.EventType == EventType.AccessControlThreatLevelChanged || SourceEventType.EventType == EventType.AccessControlThreatLevelReset)
		{
			m_setThreatLevelItem.IsActive = false;
			if (ActionType == ActionType.ThreatLevelSet)
			{
				Action = null;
				ActionType = ActionType.Unknown;
				OnActionModified();
				SelectedActionTypeItem = null;
			}
		}
		else if (m_setThreatLevelItem != null)
		{
			m_setThreatLevelItem.IsActive = true;
		}
	}

	/// <summary>
	/// Each type the action service offers for this usage must pass, in order, the display check,
	/// the user's access levels, the workspace privilege for that type and feature availability.
	/// ChangeContextTask and DisplayCamera also need extra privileges. With no workspace or action
	/// service the list is left empty.
	/// </summary>
	private void FillActionsList(ActionUsage actionUsage)
	{
		m_actionItems.Clear();
		if (Workspace == null)
		{
			return;
		}
		IActionService actionService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IActionService>();
		if (actionService == null)
		{
			return;
		}
		foreach (ActionType item in actionService.GetActionTypes(actionUsage))
		{
			bool isDisplayed = Workspace.Proxy.SecurityManager.IsActionDisplayed(item);
			if (!isDisplayed)
			{
				continue;
			}
			bool hasAccessLevels = Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(item);
			if (!hasAccessLevels)
			{
				continue;
			}
			if (!Workspace.Privileges.HasPrivilege(item))
			{
				continue;
			}
			if (!FeatureAvailabilityManager.Instance.IsAvailable(item))
			{
				continue;
			}
			switch (item)
			{
			case ActionType.ChangeContextTask:
				if (!Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
				{
					continue;
				}
				break;
			case ActionType.DisplayCamera:
				if (!Workspace.Privileges.HasPrivilege(Privilege.DisplayEntityInSecurityDesk) || !Workspace.Privileges.HasPrivilege(Privilege.AllowVideo))
				{
					continue;
				}
				break;
			}
			ActionTypeItem actionTypeItem = new ActionTypeItem(item);
			if (item == ActionType.ThreatLevelSet)
			{
				m_setThreatLevelItem = actionTypeItem;
			}
			m_actionItems.Add(actionTypeItem);
		}
		// Items are sorted by Name in ascending order after all checks, so the service's order is
		// not kept.
		m_actionItems.Sort((ActionTypeItem x) => x.Name, ListSortDirection.Ascending);
	}

	private void SubscribeProxy()
	{
		if (Workspace != null && Workspace.Proxy != null)
		{
			Workspace.Proxy.LoggedOn += OnProxyLoggedOn;
		}
	}

	private void UnsubscribeProxy()
	{
		if (Workspace != null && Workspace.Proxy != null)
		{
			Workspace.Proxy.LoggedOn -= OnProxyLoggedOn;
		}
	}

	/// <summary>
	/// Names of denied recipients are joined with a comma and a space; for example, denied entities
	/// A and B give "A, B" in the formatted text. A denied recipient whose entity is not found adds
	/// no name.
	/// </summary>
	private void UpdateWarningMessages()
	{
		if (Action == null)
		{
			MissingPrivilegesError = string.Empty;
			m_warningMessages.Clear();
			return;
		}
		IList<Guid> deniedRecipients = new List<Guid>();
		foreach (Guid recipient in Action.AllRecipients)
		{
			if (!Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(recipient, Action.ActionType))
			{
				deniedRecipients.Add(recipient);
			}
		}
		if (deniedRecipients.Count > 0)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (Guid item in deniedRecipients)
			{
				IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(item);
				if (entity != null)
				{
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(", ");
					}
					stringBuilder.Append(entity.Name);
				}
			}
			MissingPrivilegesError = string.Format(TLanguage.GetString(8484), stringBuilder);
		}
		else
		{
			MissingPrivilegesError = string.Empty;
		}
		m_warningMessages.Clear();
		// Warning messages apply only to on-event usage with DeviceAccessCheckLock selected; in
		// every other case the list stays empty.
		if (m_actionUsage != ActionUsage.OnEvent || SelectedActionTypeItem == null || SelectedActionTypeItem.ActionType != ActionType.DeviceAccessCheckLock)
		{
			return;
		}
		AccessControlUnitPageQuery accessControlUnitPageQuery = new AccessControlUnitPageQuery();
		// One result is enough to decide, so the query asks for at most one unit and the warning
		// is added when any match exists.
		accessControlUnitPageQuery.MaxResultsCount = 1;
		accessControlUnitPageQuery.ExtensionType = 3;
		AccessControlUnitPageQuery query = accessControlUnitPageQuery;
		WFEntityQueryResult wFEntityQueryResult = Workspace.Proxy.EntityManager.ExecuteEntityQuery(query);
		if (wFEntityQueryResult.ResultCount > 0)
		{
			m_warningMessages.Add(TLanguage.GetString(9228));
		}
	}
}
