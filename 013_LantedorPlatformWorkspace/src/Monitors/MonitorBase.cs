using System;
using System.Collections.Generic;
using System.Linq;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;

namespace Lantedor.Platform.Workspace.Monitors
{
    /// <include file="..\Include\PlatformDoc.xml" path='docs/class[@name="MonitorBase"]/*' />
    public abstract class MonitorBase : Lantedor.Workspace.Monitors.MonitorBase, IMonitor
    {
        /// <summary>
        /// Created in Initialize, so it is null until then.
        /// </summary>
        public IMonitorContext Context { get; private set; }

        /// <summary>
        /// Get/Set Tile that is currently popupped
        /// </summary>
        public ITileContent CurrentPopupContent { get; set; }

        /// <summary>
        /// Accessor to the database's entity guid.
        /// </summary>
        public virtual Guid EntityGuid { get; set; }

        /// <summary>
        /// Gets the id of the running instance of a monitor.
        /// </summary>
        public Guid Id { get; protected set; }

        /// <summary>
        /// Datastore proxy accessor.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        ///<summary>Constructor.</summary>
        protected MonitorBase()
            : base()
        {
            // A fresh id per instance tells apart several running instances of the same monitor
            // type.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Initializes the monitor.
        /// </summary>
        /// <param name="workspace">Workspace to initialize.</param>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            Proxy = ((Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace).Proxy;
            SubscribeProxy(); 
            // The context is created last so it sees the proxy and subscriptions already in place.
            Context = new MonitorContext(workspace, this);
            // The monitor's pages share its mapping engine, on which the report filters draw their regions.
            var mappingEngine = new Lantedor.Platform.Windows.Controls.Maps.MonitorMappingEngine(this);
            SharedComponents.Add(mappingEngine);
            mappingEngine.Initialize(workspace);
        }

        /// <summary>
        /// Closes all pages of the monitor.
        /// </summary>
        public override void CleanupPages()
        {
            // The active page changes while pages close. The base notification is presumably
            // suppressed by m_cleaningPages, so one change event is raised at the end, from the
            // original page to the final one.
            var initialActivePage = ActivePage;
            IPage newActivePage = initialActivePage;
            try
            {
                m_cleaningPages = true;
                foreach (var page in new List<IPage>(Pages)) // Parse a copy to prevent an exception if someone adds a page in his Close() method.
                {
                    // The direct cast throws if a page isn't this page type, so the null check
                    // only skips null entries.
                    var bridge = (Lantedor.Epsilon.Common.Interfaces.Pages.IPage)page;
                    if (bridge != null && bridge.IsConnected)
                        bridge.Close(true);
                }

                newActivePage = ActivePage;
            }
            finally
            {
                m_cleaningPages = false;
                // The event is raised in the finally block, so it fires even if a Close throws, as
                // long as the active page changed before that.
                if (newActivePage != initialActivePage)
                    OnActivePageChanged(initialActivePage, newActivePage);
            }
        }

        /// <summary>
        /// Evaluates if a page is able to execute the specified command.
        /// </summary>
        /// <param name="command">Command to evaluate.</param>
        /// <param name="args">Evaluation arguments.</param>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (command.Id == WorkspaceCommands.SortPages)
            {
                // Sorting is only offered when there are at least two pages.
                args.CanExecute = Pages.Count > 1;
                args.Handled = true;
            }

            if (!args.Handled)
                base.EvaluateCommand(command, args);
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">Command to evaluate.</param>
        /// <param name="args">Execution arguments.</param>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (command.Id == WorkspaceCommands.SortPages)
            {
                Pages.Sort();
                args.Handled = true;
            }

            if (!args.Handled)
                base.ExecuteCommand(command, args);
        }
		
		/// <summary>
        /// Subscribes to Datastore's events.
        /// </summary>
        protected virtual void SubscribeProxy()
        {
        }

        /// <summary>
        /// Unsubscribes to Datastore's events.
        /// </summary>
        protected virtual void UnsubscribeProxy()
        {
        }

        /// <summary>
        /// Any active page hides the home page, and command availability is refreshed for the new
        /// page.
        /// </summary>
        protected override void OnActivePageChanged(IPage oldPage, IPage newPage)
        {
            base.OnActivePageChanged(oldPage, newPage);
            var mw = Window as IMonitorWindow;
            if (newPage != null && mw != null)
            {
                mw.HideHomePage();
            }
            ((Lantedor.Epsilon.Common.Interfaces.Commands.ICommandManager)Workspace.CommandManager).Context.UpdateContext();
        }

        /// <summary>
        /// Disposes of unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if the release is being called because we are disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Proxy is cleared so a second Dispose does not unsubscribe again.
            if (Proxy != null)
            {
                UnsubscribeProxy();
                Proxy = null;
            }
            foreach (IDisposable component in SharedComponents.OfType<IDisposable>())
            {
                component.Dispose();
            }
            SharedComponents.Clear();
            base.Dispose(disposing);
        }
    }
}
