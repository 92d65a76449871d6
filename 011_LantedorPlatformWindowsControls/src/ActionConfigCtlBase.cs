/*
 * Base for controls that edit the settings of one routable action. A host first calls one of the
 * Initialize overloads to supply the workspace, the action and its usage, then pushes later
 * changes through UpdateAction and UpdateSource. The seven-argument Initialize stores the source
 * entity, event and conditional entity, then chains to the three-argument overload, which checks
 * its arguments and caches the workspace's proxy. Derived controls raise Modified through
 * OnModified and can use IsRecipientEmailValid to check that a recipient has an email address.
 */
using System;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Platform.Windows.Controls;

public class ActionConfigCtlBase : UserControl, IActionConfigCtl, IDisposable
{
	public RoutableAction Action { get; set; }

	protected EntityType ConditionalEntityType { get; set; }

	public virtual bool IsStateValid { get; set; }

	protected EntityType SourceEntityType { get; set; }

	protected EventTypeData SourceEventType { get; set; }

	/// <summary>
	/// True only when an action is set, that action reports wildcard support, and Usage contains
	/// the OnEvent bit; because the test is a bitwise AND, a combined usage that includes OnEvent
	/// also qualifies.
	/// </summary>
	protected bool SupportsWildcard
	{
		get
		{
			if (Action != null && Action.IsWildcardSupported)
			{
				return (Usage & ActionUsage.OnEvent) != 0;
			}
			return false;
		}
	}

	protected ActionUsage Usage { get; set; }

	/// <summary>
	/// Usage Hot with PersistedHotAction false gives true; Hot with it true, or any other usage,
	/// gives false.
	/// </summary>
	protected bool ImmediateActionExecution
	{
		get
		{
			if (Usage == ActionUsage.Hot)
			{
				return !PersistedHotAction;
			}
			return false;
		}
	}

	/// <summary>
	/// Assigned only by the seven-argument Initialize, so it stays false if a caller uses the
	/// three-argument overload alone.
	/// </summary>
	protected bool PersistedHotAction { get; private set; }

	protected IDatastoreProxy Proxy { get; private set; }

	protected IWorkspace Workspace { get; private set; }

	public event EventHandler Modified;

	public virtual void Dispose()
	{
		// With Workspace null, IsRecipientEmailValid treats every recipient as valid from here on.
		Action = null;
		Workspace = null;
	}

	protected void OnModified()
	{
		if (Modified != null)
		{
			Modified(this, EventArgs.Empty);
		}
	}

	public void Initialize(IWorkspace workspace, RoutableAction action, ActionUsage actionUsage, bool persistedHotAction, EntityType sourceEntityType, EventTypeData sourceEventType, EntityType conditionalEntityType)
	{
		SourceEntityType = sourceEntityType;
		SourceEventType = sourceEventType;
		ConditionalEntityType = conditionalEntityType;
		PersistedHotAction = persistedHotAction;
		// The source fields are set before chaining, so an override of the three-argument overload
		// already sees them.
		Initialize(workspace, action, actionUsage);
	}

	public virtual void Initialize(IWorkspace workspace, RoutableAction action, ActionUsage actionUsage)
	{
		Guard.ArgumentNotNull(workspace, "workspace");
		Guard.ArgumentNotNull(action, "action");
		Action = action;
		Usage = actionUsage;
		Workspace = workspace;
		Proxy = workspace.Proxy;
	}

	public virtual void UpdateAction(RoutableAction action)
	{
		Guard.ArgumentNotNull(action, "action");
		Action = action;
		// Modified is raised only when wildcards are supported; otherwise the action is replaced
		// without notice.
		if (SupportsWildcard)
		{
			OnModified();
		}
	}

	public virtual void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType, EntityType conditionalEntityType)
	{
		SourceEntityType = sourceEntityType;
		SourceEventType = sourceEventType;
		ConditionalEntityType = conditionalEntityType;
	}

	/// <summary>
	/// Returns false only for a user, cardholder, user group or cardholder group whose email
	/// address is null or empty; a missing workspace or proxy, an unknown guid or any other entity
	/// type counts as valid.
	/// </summary>
	protected bool IsRecipientEmailValid(Guid guid)
	{
		if (Workspace == null || Workspace.Proxy == null)
		{
			return true;
		}
		bool result = true;
		IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(guid);
		if (entity == null)
		{
			return true;
		}
		EntityType type = entity.Type;
		switch (type)
		{
		case EntityType.User:
		{
			// The entity is fetched again through its specific interface to reach EmailAddress; if
			// that lookup gives null the recipient stays valid.
			IBOUser user = Workspace.Proxy.EntityManager.GetEntity<IBOUser>(guid);
			if (user != null && string.IsNullOrEmpty(user.EmailAddress))
			{
				result = false;
			}
			break;
		}
		case EntityType.Cardholder:
		{
			IBOCardholder cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
			if (cardholder != null && string.IsNullOrEmpty(cardholder.EmailAddress))
			{
				result = false;
			}
			break;
		}
		case EntityType.UserGroup:
		{
			IBOUserGroup userGroup = Workspace.Proxy.EntityManager.GetEntity<IBOUserGroup>(guid);
			if (userGroup != null && string.IsNullOrEmpty(userGroup.EmailAddress))
			{
				result = false;
			}
			break;
		}
		case EntityType.CardholderGroup:
		{
			IBOCardholderGroup cardholderGroup = Workspace.Proxy.EntityManager.GetEntity<IBOCardholderGroup>(guid);
			if (cardholderGroup != null && string.IsNullOrEmpty(cardholderGroup.EmailAddress))
			{
				result = false;
			}
			break;
		}
		}
		return result;
	}
}
