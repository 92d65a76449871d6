// Stand-in for the reporting framework (the framework assembly is not here): a report: its filters, fields, commands and
// result. Initialize makes its filter and result; the report's page asks for its fields and commands when it shows them.
// Run asks the report for the reason it is run (none given: it does not run), empties the result and runs the report
// (Execute); the report ends with OnCompleted, which post-processes the result.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Fields;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting
{
    public abstract class ReportBase : IReport, IDisposable
    {
        readonly List<ReportCommand> m_commands = new List<ReportCommand>();
        bool m_fieldsInserted;
        bool m_commandsInserted;

        /// <summary>
        /// Held while the report runs and while it handles what its query answers.
        /// </summary>
        protected readonly object m_syncRoot = new object();

        public event EventHandler Started;

        public event EventHandler<ReportCompletedEventArg> Completed;

        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy => Workspace?.Proxy;

        public IFieldCollection Fields { get; } = new FieldCollection();

        /// <summary>
        /// The fields of the footer (totals) of the report.
        /// </summary>
        public IFieldCollection FooterFields { get; } = new FieldCollection();

        public ReportFilterBase Filter { get; private set; }

        public ReportResultBase Result { get; private set; }

        /// <summary>
        /// Whether the report only counts its results.
        /// </summary>
        public bool IsReportCountOnly { get; set; }

        /// <summary>
        /// The number of results, when the report only counts them.
        /// </summary>
        public int? TotalCount { get; set; }

        /// <summary>
        /// Why the user runs the report, when the system asks.
        /// </summary>
        public string GenerationReason { get; set; }

        public bool IsRunning { get; private set; }

        public bool IsTimedOut { get; private set; }

        public IList<ReportQueryError> Errors { get; } = new List<ReportQueryError>();

        /// <summary>
        /// Whether an export runs the report again for all its results (its ExportFullReport attribute).
        /// </summary>
        public bool IsExportFullReport => GetType().GetCustomAttribute<ExportFullReportAttribute>(true)?.ExportFullReport ?? false;

        public virtual bool CanShowStatisticsReport => false;

        public virtual bool SupportCharts => true;

        public virtual ReportPrintCapabilities PrintCapabilities => new ReportPrintCapabilities();

        /// <summary>
        /// The report's commands, made the first time they are asked for.
        /// </summary>
        public IList<ReportCommand> Commands
        {
            get
            {
                if (!m_commandsInserted)
                {
                    m_commandsInserted = true;
                    InsertDefaultCommands();
                }
                return m_commands;
            }
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
            Filter = CreateReportFilter();
            Result = CreateReportResult();
            Result.Initialize(this);
        }

        /// <summary>
        /// Inserts the report's fields (once).
        /// </summary>
        public void InitializeFields()
        {
            if (!m_fieldsInserted)
            {
                m_fieldsInserted = true;
                InsertDefaultFields();
            }
        }

        /// <summary>
        /// Runs the report: asks for the reason it is run (when required; without one it does not run), empties its
        /// result, tells it started and runs its query.
        /// </summary>
        public void Run()
        {
            if (!RetrieveRequiredReason())
            {
                return;
            }
            lock (m_syncRoot)
            {
                Errors.Clear();
                IsTimedOut = false;
                if (!IsReportCountOnly)
                {
                    Result.InitializeDataTable();
                }
                IsRunning = true;
                OnStarted();
                Execute();
            }
        }

        public abstract void Execute();

        public virtual void Cancel()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Asks the user why the report is run, when needed; false when the user gives up.
        /// </summary>
        public virtual bool RetrieveRequiredReason()
        {
            return true;
        }

        public virtual IField CreateField(string fieldName)
        {
            return null;
        }

        /// <summary>
        /// The report's field of this name, else a new one.
        /// </summary>
        public virtual IField GetField(string fieldName)
        {
            return Fields[fieldName] ?? CreateField(fieldName);
        }

        public bool ContainsField(string fieldName)
        {
            return Fields.Contains(fieldName);
        }

        protected abstract ReportFilterBase CreateReportFilter();

        protected abstract ReportResultBase CreateReportResult();

        protected virtual void InsertDefaultFields()
        {
        }

        /// <summary>
        /// Adds the command that removes the selected rows from the report.
        /// </summary>
        protected virtual void InsertDefaultCommands()
        {
            var remove = new ReportCommand(this, ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Delete1), TLanguage.GetString(1967));
            remove.EvaluateCanExecute += OnCommandRemoveCanExecute;
            remove.Executed += OnCommandRemoveExecuted;
            AddCommand(remove);
        }

        protected void AddCommand(ReportCommand command)
        {
            m_commands.Add(command);
        }

        protected virtual void OnCommandRemoveCanExecute(object sender, ReportCommandCanExecuteEventArgs e)
        {
            e.CanExecute = e.SelectedRows.Count > 0;
        }

        protected virtual void OnCommandRemoveExecuted(object sender, ReportCommandExecutedEventArgs e)
        {
            Result.RemoveRows(e.SelectedRows);
        }

        /// <summary>
        /// Inserts the field of this name, shown or hidden as the field says.
        /// </summary>
        protected void InsertField(string fieldName)
        {
            InsertField(GetField(fieldName));
        }

        protected void InsertField(string fieldName, bool isVisible)
        {
            IField field = GetField(fieldName);
            if (field != null)
            {
                field.IsVisible = isVisible;
                InsertField(field);
            }
        }

        /// <summary>
        /// Inserts the field of this name, shown or hidden, as an image column when <paramref name="isImage"/>.
        /// </summary>
        protected void InsertField(string fieldName, bool isVisible, bool isImage)
        {
            IField field = GetField(fieldName);
            if (field is Field typedField)
            {
                typedField.IsImage = isImage;
            }
            if (field != null)
            {
                field.IsVisible = isVisible;
                InsertField(field);
            }
        }

        protected void InsertField(IField field)
        {
            if (field != null && !Fields.Contains(field.Name))
            {
                Fields.Add(field);
            }
        }

        /// <summary>
        /// Inserts a hidden field for each custom field of the entities of a type.
        /// </summary>
        protected void AddCorrespondingCustomFields(EntityType entityType)
        {
            foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType))
            {
                InsertField(new CustomFieldField(customField, false));
            }
        }

        protected virtual void OnStarted()
        {
            Started?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCompleted(ReportCompletedEventArg e)
        {
            Result.PostProcess();
            IsRunning = false;
            Completed?.Invoke(this, e);
        }

        protected void ThrowError(ReportQueryError error)
        {
            Errors.Add(error);
        }

        protected virtual void OnTimeout()
        {
            IsTimedOut = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Result?.Dispose();
            }
        }
    }
}
