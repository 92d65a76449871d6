/*
 * Base for controls that edit a conditional trigger held as an XML string. Initialize checks the
 * workspace, caches its proxy and stores the XML; derived controls update XmlConditionalTrigger
 * and call OnModified to raise Modified. IsStateValid is true by default, and
 * OnSourceEntityChanged does nothing unless a derived control overrides it.
 */
using System;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Events;

namespace Lantedor.Platform.Windows.Controls;

public class ConditionalTriggerControl : UserControl, IConditionalTriggerControl, IDisposable
{
	public virtual bool IsStateValid => true;

	public string XmlConditionalTrigger { get; protected set; }

	protected IDatastoreProxy Proxy { get; private set; }

	protected IWorkspace Workspace { get; private set; }

	public event EventHandler Modified;

	public virtual void Dispose()
	{
		Workspace = null;
	}

	public virtual void OnSourceEntityChanged(Guid sourceEntity)
	{
	}

	protected void OnModified()
	{
		if (Modified != null)
		{
			Modified(this, EventArgs.Empty);
		}
	}

	public virtual void Initialize(IWorkspace workspace, string xmlConditionalTrigger)
	{
		Guard.ArgumentNotNull(workspace, "workspace");
		Workspace = workspace;
		Proxy = workspace.Proxy;
		XmlConditionalTrigger = xmlConditionalTrigger;
	}
}
