/*
 * Runs a diagnostic for one entity and collects the results as log items that a control or dialog
 * can show and that can be saved to a text file. Initialize supplies the workspace, entity and
 * dispatcher, and RequestDiagnostic then runs as a continuation-based flow. That flow moves
 * between the dispatcher thread, for dependency properties and the log collection, and the thread
 * pool, for blocking proxy calls. It picks the roles to ask, sends each a diagnostic request and
 * merges the replies into the logs. When no role applies, it falls back to recent health warnings
 * or a single warning item.
 */
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.RoleManagement;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    using Common = Lantedor.Synergis.Common;

    public class EntityDiagnostic : DependencyObject
    {
        /// <summary>
        /// Maps entity types to the role types whose running instances are asked for a diagnostic
        /// when the entity lists no information providers of its own.
        /// </summary>
        private readonly Dictionary<EntityType, List<Guid>> m_entityDiagnosticProviders = new Dictionary<EntityType, List<Guid>>
        {
            {EntityType.LicensePlateReader, new List<Guid>{ RoleGuids.LicensePlateManagement } },
            {EntityType.LicensePlate, new List<Guid>{ RoleGuids.LicensePlateManagement } },
            {EntityType.LicensePlateListInstance, new List<Guid>{ RoleGuids.LicensePlateManagement } }
        };

        /// <summary>
        /// Width, in days, of the health-event window queried when no supervising role is found.
        /// </summary>
        private const int InitialPastDaysToQuery = 20;
        /// <summary>
        /// Caps how many health events one warning query may return.
        /// </summary>
        private const int MaximumWarningsCount = 5;

        private readonly ObservableCollection<DiagnosticLogItem> m_logs = new ObservableCollection<DiagnosticLogItem>();
        private Dispatcher m_dispatcher;
        private int m_pastDaysQueried;
        /// <summary>
        /// Holds the health-event rows that fall within one minute of the newest event seen so far,
        /// built up by AddResult during UpdateWarnings.
        /// </summary>
        private List<ReportDataSet.SynergisEventsRow> m_pastWarnings = new List<ReportDataSet.SynergisEventsRow>();
        private EntityDiagnosticCtl m_viewer;
        /// <summary>
        /// Copy of the Workspace dependency property, kept so that thread-pool code can reach the
        /// workspace without touching the dependency object from a non-owner thread.
        /// </summary>
        private IWorkspace m_workspace;

        public static readonly DependencyProperty IsRunningDiagnosticProperty =
            DependencyProperty.Register("IsRunningDiagnostic",
                typeof(bool),
                typeof(EntityDiagnostic),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace",
                typeof(IWorkspace),
                typeof(EntityDiagnostic),
                new UIPropertyMetadata(null));

        public IBOEntity Entity { get; private set; }

        public bool IsRunningDiagnostic
        {
            get { return (bool)GetValue(IsRunningDiagnosticProperty); }
            set { SetValue(IsRunningDiagnosticProperty, value); }
        }

        /// <summary>
        /// Exposes the same collection that every log method fills, so clearing or adding through
        /// it changes the live logs.
        /// </summary>
        public System.Collections.IList Logs
        {
            get
            {
                return m_logs;
            }
        }

        public EntityDiagnosticCtl Viewer
        {
            get
            {
                // The viewer is created on first access and then reused, so every caller shares
                // one control bound to this instance.
                return m_viewer ?? (m_viewer = new EntityDiagnosticCtl(this));
            }
        }

        public IWorkspace Workspace
        {
            get { return (IWorkspace)GetValue(WorkspaceProperty); }
            set { SetValue(WorkspaceProperty, value); }
        }

        /// <summary>
        /// Virtual so that a derived type can supply its own dialog; each call builds a new dialog
        /// around this instance.
        /// </summary>
        public virtual EntityDiagnosticDlg CreateDiagnosticDialogView()
        {
            return new EntityDiagnosticDlg(this);
        }

        /// <summary>
        /// Must be called before RequestDiagnostic, which does nothing but return a null result
        /// while the workspace, entity or dispatcher is missing.
        /// </summary>
        public void Initialize(IWorkspace workspace, IBOEntity boEntity, Dispatcher dispatcher)
        {
            // The dispatcher is stored before the guard, so a null entity throws but leaves the
            // new dispatcher in place.
            m_dispatcher = dispatcher;

            Guard.ArgumentNotNull(boEntity, "boEntity");

            Workspace = workspace;
            // Reads the value back through the property so the field holds exactly what the
            // dependency property stores.
            m_workspace = Workspace;
            Entity = boEntity;
        }

        /// <summary>
        /// Chooses the roles to ask for a diagnostic, sends each one a request and gathers the
        /// replies into the logs, then yields a CallFlowReturn that carries the role's local
        /// diagnostic, or null when the entity is not a role.
        /// </summary>
        public IEnumerator<IContinuation> RequestDiagnostic()
        {
            DiagnosticResponse roleResponse = null;
            // If any precondition fails, the whole body is skipped and the flow ends with a null
            // result.
            if (m_workspace != null && Entity != null && m_dispatcher != null)
            {
                // Moves to the dispatcher thread first, because the flag is a dependency property
                // and the logs are an observable collection owned by that thread.
                yield return DispatcherContinuation.Switch(m_dispatcher);

                // clean up log
                IsRunningDiagnostic = true;
                Logs.Clear();

                // The entity queries and requests below block, so they run on the thread pool.
                yield return ThreadPoolContinuation.Switch();

                var rolesGuids = new List<Guid>();
                var request = new DiagnosticRequest(Entity.EntityGuid);
                if (Entity.Type == EntityType.Role)
                {
                    // If entity is a role, we send a request to the role
                    var boRole = Entity as IBORole;
                    if (boRole != null &&
                        boRole.RoleType == RoleGuids.DirectoryFailover)
                    {
                        // A directory failover role is diagnosed through the module application
                        // role rather than through its own guid.
                        rolesGuids.Add(Common.Guids.RoleModuleApplication);
                    }
                    else
                    {
                        rolesGuids.Add(Entity.EntityGuid);
                    }

                    // Get corresponding role if available.
                    var continuation = Callflow.CreateContinuation(GetRoleLocalDiagnostic(boRole));
                    // The local checks finish before any request is sent, because their response
                    // is passed as the request state and DiagnosticResultReceived puts its items
                    // first.
                    yield return continuation;
                    continuation.EndContinuation();
                    roleResponse = continuation.Result as DiagnosticResponse;
                }
                else
                {
                    // Diagnose only the given entity except if the provider is a role and a supervised 
                    // module is running.

                    if (Entity.Type == EntityType.Module)
                    {
                        // A module is always diagnosed through the module application role, even
                        // when it lists information providers.
                        rolesGuids.Add(Common.Guids.RoleModuleApplication);
                    }
                    else if (Entity.InformationProviders.Count > 0)
                    {
                        rolesGuids.AddRange(Entity.InformationProviders);
                    }
                    else if (m_entityDiagnosticProviders.ContainsKey(Entity.Type))
                    {
                        // For example, a license plate with no information providers is diagnosed
                        // by every running role whose RoleType is listed for that type.
                        var listOfDiagnosticProviders = m_entityDiagnosticProviders[Entity.Type];

                        // Add roles holding the instances of entity
                        var query = new EntityTypeQuery();
                        query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.Role));

                        // The first query lists all role guids, and the second fetches them by
                        // guid so that the GetEntity calls below can find them.
                        var roleResult = m_workspace.Proxy.EntityManager.ExecuteEntityQuery(query);

                        var entityGuidQuery = new EntityGuidQuery();

                        foreach (var roleGuid in roleResult.Results)
                        {
                            entityGuidQuery.AddQuery(roleGuid, EntityType.Role,
                                ValidFlags.ValidEntityGuid | ValidFlags.ValidEntityType);
                        }

                        roleResult = m_workspace.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

                        foreach (var instanceGuid in roleResult.Results)
                        {
                            var boRole = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(instanceGuid);

                            // Only running roles of a listed type are asked, so stopped providers
                            // add no request.
                            if (listOfDiagnosticProviders.Any(t => t.Equals(boRole.RoleType)) && boRole.Running)
                            {
                                rolesGuids.Add(instanceGuid);
                            }
                        }
                    }
                }

                // Each role is asked in turn, and each reply is added to the logs without clearing
                // them, so items from several roles accumulate.
                if (rolesGuids.Any())
                {
                    // Queued rather than run at once, so the clear reaches the dispatcher before
                    // the replies that are queued after it.
                    Dispatcher.BeginInvoke((Action)(() => m_logs.Clear()));

                    foreach (var rolesGuid in rolesGuids)
                    {
                        // An empty guid means no supervising role is known; it triggers the
                        // fallback below and the break stops the loop, so later guids are not
                        // asked.
                        if (!rolesGuid.Equals(Guid.Empty))
                        {
                            var temp = new AsyncContinuation();

                            // roleResponse travels as the async state and reaches
                            // DiagnosticResultReceived through AsyncState; it is null for non-role
                            // entities.
                            m_workspace.Proxy.RequestManager.BeginSendRequest(rolesGuid, request, temp.Callback, roleResponse);

                            // Suspends the flow until the request completes; the callback value is
                            // the IAsyncResult that DiagnosticResultReceived ends.
                            yield return temp;

                            try
                            {
                                DiagnosticResultReceived(temp.CallbackValue);
                            }
                            catch (Exception ex)
                            {
                                // Failures for federated entities are dropped without a log item;
                                // other entities get a warning that carries the exception message.
                                if (Entity == null || !Entity.IsFederated )
                                {
                                    var noRoleResponse = new Synergis.Routables.Actions.Diagnostic.DiagnosticResponse();
                                    noRoleResponse.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(9297), Synergis.Common.Enumerations.Result.Warning, ex.Message));

                                    Dispatcher.BeginInvoke((Action)(() => RefreshLogs(noRoleResponse.LogItems)));
                                }
                            }
                        }
                        else
                        {
                            // No supervising role found for this module
                            if (Sentinel.Common.DataSet.ReportQuery.HealthReportQuery.IsSupportedType(Entity.Type))
                            {
                                // Query recent warnings
                                UpdateWarnings(InitialPastDaysToQuery);
                            }
                            else
                            {
                                // Refresh log
                                var noRoleResponse = new Synergis.Routables.Actions.Diagnostic.DiagnosticResponse();
                                noRoleResponse.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(9241), Synergis.Common.Enumerations.Result.Warning, null));
                                // Invoke blocks this thread until the logs have been replaced,
                                // unlike the BeginInvoke calls used elsewhere.
                                Dispatcher.Invoke((Action)(() => RefreshLogs(noRoleResponse.LogItems)));
                            }
                            break;
                        }
                    }
                }
                // No role found nor request sent
                else
                {
                    // Query recent warnings
                    if (Sentinel.Common.DataSet.ReportQuery.HealthReportQuery.IsSupportedType(Entity.Type))
                    {
                        // Health-report types show their recent warnings in place of a role
                        // diagnostic.
                        UpdateWarnings(InitialPastDaysToQuery);
                    }
                    // Refresh log
                    else
                    {
                        var noRoleResponse = new Synergis.Routables.Actions.Diagnostic.DiagnosticResponse();
                        noRoleResponse.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(9241), Synergis.Common.Enumerations.Result.Warning, null));
                        Dispatcher.Invoke((Action)(() => RefreshLogs(noRoleResponse.LogItems)));
                    }
                }

                // Show maintenance message
                if (Entity != null && Entity.IsInMaintenance)
                {
                    // The maintenance notice is appended after the diagnostic items, built from
                    // the maintenance end time that EntityHelper reports.
                    var maintenanceLogItem = new DiagnosticLogItem(EntityHelper.GetEntityMaintenanceEndTime(m_workspace, Entity), Synergis.Common.Enumerations.Result.Warning);
                    Dispatcher.BeginInvoke((Action)(() => m_logs.Add(maintenanceLogItem)));
                }

                // Returns to the dispatcher thread before clearing the flag, since it is a
                // dependency property.
                yield return DispatcherContinuation.Switch(m_dispatcher);
                IsRunningDiagnostic = false;

                // Makes WPF re-evaluate command CanExecute states now rather than waiting for the
                // next input event.
                CommandManager.InvalidateRequerySuggested();
            }

            // Reached whether or not the preconditions held, so callers always get a
            // CallFlowReturn.
            yield return new CallFlowReturn(roleResponse);
        }

        /// <summary>
        /// Writes the current logs to filePath as numbered text and opens the file with its
        /// associated application; any failure, including on open, is shown in a message box, and
        /// nothing happens without an entity.
        /// </summary>
        public void SaveLogs(string filePath)
        {
            if (Entity != null)
            {
                try
                {
                    var logCount = 1;

                    var logs = new System.Text.StringBuilder();
                    foreach (var message in m_logs)
                    {
                        // For example, the third item with result Warning and message X gives "03)
                        // Warning", a line X and a blank line, since AppendLine adds its own line
                        // break; items past 99 use three digits.
                        var log = string.Format("{0:00}) {1}\r\n{2}\r\n", logCount++, message.Result, message.Message);
                        logs.AppendLine(log);

                        if (!string.IsNullOrEmpty(message.Details))
                        {
                            logs.AppendLine(message.Details);
                        }

                        logs.AppendLine();
                    }

                    File.WriteAllText(filePath, logs.ToString());
                    // Opens the written file through the shell, so the viewer is whatever
                    // application the system has for that file type.
                    Process.Start(filePath);
                }
                catch (Exception ex)
                {
                    EmoMessageBox.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// Filters report rows into a cluster: rows within one minute of the first kept row are
        /// added, and a row more than a minute newer restarts the cluster with itself. For example,
        /// with a first row at 10:00, a row at 10:00:30 is added, one at 10:02 replaces the list,
        /// and one at 9:58 is ignored.
        /// </summary>
        private void AddResult(ReportQueryResultReceivedEventArgs e)
        {
            if (m_workspace == null || m_workspace.Proxy == null)
                return;

            // The result is cast to ReportDataSet; a result of any other type throws.
            var dataTable = ((ReportDataSet)e.Result).SynergisEvents;

            if (dataTable != null)
            {
                foreach (ReportDataSet.SynergisEventsRow row in dataTable.Rows)
                {
                    // The first row of an empty list always starts the cluster.
                    if (m_pastWarnings.Count > 0)
                    {
                        if (row.EventTimestamp > m_pastWarnings[0].EventTimestamp.Add(new TimeSpan(0,0,1,0)))
                        {
                            m_pastWarnings.Clear();
                            m_pastWarnings.Add(row);
                        }
                        else if (row.EventTimestamp > m_pastWarnings[0].EventTimestamp.Subtract(new TimeSpan(0,0,1,0)))
                        {
                            m_pastWarnings.Add(row);
                        }
                    }
                    else
                    {
                        m_pastWarnings.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Adds only the items that the collection does not already contain, so repeated replies do
        /// not duplicate entries; it must run on the dispatcher thread that owns m_logs.
        /// </summary>
        private void AddToLogs(IEnumerable<DiagnosticLogItem> logItems)
        {
            foreach (var logItem in logItems)
            {
                if (!m_logs.Contains(logItem))
                {
                    m_logs.Add(logItem);
                }
            }
        }

        /// <summary>
        /// Completes one role request and turns its reply, or its failure, into log items that are
        /// merged into the logs on the dispatcher thread.
        /// </summary>
        private void DiagnosticResultReceived(IAsyncResult ar)
        {
            // Get result
            DiagnosticResponse response;
            try
            {
                // Ending the request rethrows a send failure, which the catch turns into a failure
                // log item.
                response = m_workspace.Proxy.RequestManager.EndSendRequest<DiagnosticResponse>(ar);
            }
            catch (Exception ex)
            {
                response = new DiagnosticResponse();
                // The inner exception's message is preferred because it usually names the actual
                // cause.
                var message = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                if (Entity == null || !Entity.IsFederated)
                {
                    response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(9297), Synergis.Common.Enumerations.Result.KO, message));
                }
            }

            // The state is the local role diagnostic passed to BeginSendRequest, or null for
            // non-role entities.
            var roleResponse = ar.AsyncState as DiagnosticResponse;
            if (roleResponse != null)
            {
                // Local role checks go first so they appear above the role's own reply.
                response.LogItems.InsertRange(0, roleResponse.LogItems);
            }

            // Merged rather than replaced, so replies from several roles build up one log.
            this.Dispatcher.BeginInvoke((Action)(() => AddToLogs(response.LogItems)));
        }

        /// <summary>
        /// Checks a role from its configuration alone, without contacting it, and returns the
        /// findings as a DiagnosticResponse through CallFlowReturn; a null role gives an empty
        /// response.
        /// </summary>
        private IEnumerator<IContinuation> GetRoleLocalDiagnostic(IBORole role)
        {
            var response = new DiagnosticResponse();
            var skipDiagnostic = false;

            if (role != null)
            {
                try
                {
                    // The role states are checked in order: disabled, then present, then deleted.
                    // A disabled or deleted role gets one item and skips the final check.
                    if (role.Disabled)
                    {
                        response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(5898), Synergis.Common.Enumerations.Result.Warning));
                        skipDiagnostic = true;
                    }
                    else if (role.Deleted == false)
                    {
                        // Roles whose descriptor cannot execute skip the server check; unknown
                        // roles or descriptors are treated as supporting it.
                        if (ServerDesignationSupported(role.EntityGuid))
                        {
                            // With no current server, the message depends on whether any servers
                            // are assigned to the role at all.
                            if (role.CurrentServer == Guid.Empty)
                            {
                                if (role.RoleServers.Count==0)
                                {
                                    response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(2595), Synergis.Common.Enumerations.Result.KO));
                                }
                                else
                                { 
                                    response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(7115), Synergis.Common.Enumerations.Result.KO));
                                }
                                skipDiagnostic = true;
                            }
                            else
                            {
                                // An unresolved server still produces the success item, with an
                                // empty name after the dash.
                                var serverName = string.Empty;
                                var server = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(role.CurrentServer);
                                if (server != null)
                                {
                                    serverName = server.Name;
                                }
                                response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(1538) + " - " + serverName, Synergis.Common.Enumerations.Result.Success));
                            }
                        }

                        // Role header diagnostics
                        var roleDescriptor = RolesProvider.GetRoleDescriptor(role.RoleType, true);
                        // Each assigned server older than the role's minimum version adds a
                        // warning, but the diagnostic continues.
                        if (roleDescriptor != null && roleDescriptor.MinimumServerVersion != null && role.RoleServers.Count > 0)
                        {
                            foreach (var server in role.RoleServers)
                            {
                                var serverEntity = m_workspace.Proxy.EntityManager.GetEntity<IBOServer>(server.Key);
                                if (serverEntity != null && serverEntity.ExactVersion < roleDescriptor.MinimumServerVersion)
                                {
                                    var errorMessage = string.Format(TLanguage.GetString(11647), serverEntity.Name, roleDescriptor.MinimumServerVersion);
                                    response.LogItems.Add(new DiagnosticLogItem(errorMessage, Synergis.Common.Enumerations.Result.Warning));
                                }
                            }
                        }
                    }
                    else
                    {
                        response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(1539), Synergis.Common.Enumerations.Result.KO));
                        skipDiagnostic = true;
                    }

                    // The final item reports whether the roles provider knows this role type.
                    if (!skipDiagnostic)
                    {
                        if (RolesProvider.Contains(role.RoleType))
                        {
                            response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(1540), Synergis.Common.Enumerations.Result.Success));
                        }
                        else
                        {
                            response.LogItems.Add(new DiagnosticLogItem(TLanguage.GetString(1541), Synergis.Common.Enumerations.Result.KO));
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    // Only rethrow while the proxy is still available
                    if (m_workspace != null && m_workspace.Proxy.Login.IsLoggedOn)
                    {
                        // Once logged off, a null reference is swallowed and the response built so
                        // far is returned.
                        throw;
                    }
                }
            }

            yield return new CallFlowReturn(response);
        }

        /// <summary>
        /// Replaces the whole log with the given items; it must run on the dispatcher thread.
        /// </summary>
        private void RefreshLogs(IEnumerable<DiagnosticLogItem> logItems)
        {
            m_logs.Clear();

            AddToLogs(logItems);
        }

        /// <summary>
        /// Returns the role descriptor's CanExecute value, or true when the role or its descriptor
        /// cannot be found.
        /// </summary>
        private bool ServerDesignationSupported(Guid role)
        {
            var boRole = m_workspace.Proxy.EntityManager.GetEntity<IBORole>(role);
            if (boRole != null)
            {
                var roleDescriptor = RolesProvider.GetRoleDescriptor(boRole.RoleType, true);

                if (roleDescriptor != null)
                {
                    return roleDescriptor.CanExecute;
                }
            }
            return true;
        }

        /// <summary>
        /// Queries health events for the entity over the past pastDaysQueried days and replaces the
        /// logs with the clustered warnings. With 20 days, the window starts at UtcNow minus 20
        /// days. It blocks on the report query, so it runs on the thread pool here.
        /// </summary>
        private void UpdateWarnings(int pastDaysQueried)
        {
            // Reset before the type check, so an unsupported type still leaves an empty warning
            // list.
            m_pastWarnings = new List<ReportDataSet.SynergisEventsRow>();

            m_pastDaysQueried = pastDaysQueried;
            var queryGuid = Entity.EntityGuid;

            if (!Sentinel.Common.DataSet.ReportQuery.HealthReportQuery.IsSupportedType(Entity.Type))
            {
                return;
            }

            var query = new Sentinel.Common.DataSet.ReportQuery.HealthReportQuery(false);
            ((ReportQueryBase)query).QueryEntities.Add(queryGuid, new ReportQueryBase.ReportQueryData(Entity.EntityGuid, Entity.Type));
            ((QueryBase)query).MaxResultsCount = MaximumWarningsCount;

            // restrict results to the past queried days
            var pastTime = DateTime.UtcNow - new TimeSpan(m_pastDaysQueried, 0, 0, 0);
            ((QueryBase)query).TimeRange = new DataRange<DateTime>(pastTime);
            ((QueryBase)query).SortOrder = SortingOption.SortBy_RessourceName_Desc;

            // Begin and End are called back to back, so this thread waits for the query to finish.
            var asyncResult = m_workspace.Proxy.ReportManager.BeginReportQuery(query);
            var result = m_workspace.Proxy.ReportManager.EndReportQuery(asyncResult);
            // Each result set passes through AddResult, which keeps only the newest one-minute
            // cluster.
            foreach (ReportQueryResultReceivedEventArgs e in result.Results)
            {
                AddResult(e);
            }

            var response = new DiagnosticResponse();
            foreach (var pastWarning in m_pastWarnings)
            {
                // Reported time is UTC. Show local time
                var timeStr = pastWarning.EventTimestamp.ToLocalTime();
                // The event type is turned into its name and then a localized string, which serves
                // as both the title and part of the message.
                var eventSubtitle = TLanguage.GetString(EventBuilder.GetName((EventType)pastWarning.EventType));
                var message = string.Format("{0} : {1}", timeStr, eventSubtitle);
                // The message pairs the local time with the event name, and the item is always
                // marked as a warning.
                response.LogItems.Add(new DiagnosticLogItem(eventSubtitle, Synergis.Common.Enumerations.Result.Warning, message));
            }
            // Queued to the dispatcher; RefreshLogs replaces any items already shown.
            this.Dispatcher.BeginInvoke((Action)(() => RefreshLogs(response.LogItems)));
        }
    }
}
