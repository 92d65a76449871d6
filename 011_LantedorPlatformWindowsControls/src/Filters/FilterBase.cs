using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Base class for all filters.
    /// </summary>
    public class FilterBase : UserControl, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Access status filter.
        /// </summary>
        public const string FilterAccessStatus = "AccessStatus";

        /// <summary>
        /// Access point rule type filter.
        /// </summary>
        public const string FilterAccessPointRuleType = "AccessPointRuleType";

        /// <summary>
        /// Badge template filter.
        /// </summary>
        public const string FilterBadgeTemplate = "BadgeTemplate";

        /// <summary>
        /// Cardholder filter.
        /// </summary>
        public const string FilterCardholder = "Cardholder";

        /// <summary>
        /// First name filter.
        /// </summary>
        public const string FilterCardholderFirstName = "FirstName";

        /// <summary>
        /// Cardholder groups filter.
        /// </summary>
        public const string FilterCardholderGroups = "CardholderGroups";

        /// <summary>
        /// Last name filter.
        /// </summary>
        public const string FilterCardholderLastName = "LastName";

        /// <summary>
        /// Cardholder type filter.
        /// </summary>
        public const string FilterCardholderType = "CardholderType";

        /// <summary>
        /// Check-in date filter.
        /// </summary>
        public const string FilterCheckinDate = "CheckinDate";

        /// <summary>
        /// Credential assigned filter.
        /// </summary>
        public const string FilterCredentialAssigned = "CredentialAssigned";

        /// <summary>
        /// Credential data filter.
        /// </summary>
        public const string FilterCredentialData = "CredentialData";

        /// <summary>
        /// Credential status filter.
        /// </summary>
        public const string FilterCredentialStatus = "CredentialStatus";

        /// <summary>
        /// Custom fields filter.
        /// </summary>
        public const string FilterCustomFields = "CustomFields";

        /// <summary>
        /// Description filter.
        /// </summary>
        public const string FilterDescription = "Description";

        /// <summary>
        /// Device type filter.
        /// </summary>
        public const string FilterDeviceType = "DeviceType";

        /// <summary>
        /// Entity name filter.
        /// </summary>
        public const string FilterEntityName = "EntityName";

        /// <summary>
        /// Entity type filter.
        /// </summary>
        public const string FilterEntityType = "EntityType";

        /// <summary>
        /// Module name filter.
        /// </summary>
        public const string FilterInterfaceModuleName = "InterfaceModuleName";

        /// <summary>
        /// Partition filter.
        /// </summary>
        public const string FilterPartitionName = "PartitionName";

        /// <summary>
        /// Physical name filter.
        /// </summary>
        public const string FilterPhysicalName = "PhysicalName";

        /// <summary>
        /// Role filter.
        /// </summary>
        public const string FilterRoleName = "RoleName";

        /// <summary>
        /// Unit (entity) filter.
        /// </summary>
        public const string FilterUnitName = "UnitName";

        #endregion Public Properties

        #region DependencyProperties

        /// <summary>
        /// <see cref="DependencyProperty"/> AbortMessageProperty
        /// </summary>
        public static readonly DependencyProperty AbortMessageProperty = DependencyProperty.Register("AbortMessage", typeof(string), typeof(FilterBase), new PropertyMetadata(null));

        /// <summary>
        /// <see cref="DependencyProperty"/> IconProperty
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(FilterBase), new PropertyMetadata(null));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsAppliedProperty
        /// </summary>
        public static readonly DependencyProperty IsAppliedProperty = DependencyProperty.Register("IsApplied", typeof(bool), typeof(FilterBase), new PropertyMetadata(false, OnPropertyIsAppliedChanged, OnPropertyIsAppliedCoerceValue));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsCollapsableProperty
        /// </summary>
        public static readonly DependencyProperty IsCollapsableProperty = DependencyProperty.Register("IsCollapsable", typeof(bool), typeof(FilterBase), new PropertyMetadata(true));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsExpandedProperty
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(FilterBase), new PropertyMetadata(false, OnPropertyIsExpandedChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsMandatoryProperty
        /// </summary>
        public static readonly DependencyProperty IsMandatoryProperty = DependencyProperty.Register("IsMandatory", typeof(bool), typeof(FilterBase), new PropertyMetadata(false, OnPropertyIsMandatoryChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsResizableProperty
        /// </summary>
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register("IsResizable", typeof(bool), typeof(FilterBase), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsStateValidProperty
        /// </summary>
        public static readonly DependencyProperty IsStateValidProperty = DependencyProperty.Register("IsStateValid", typeof(bool), typeof(FilterBase), new PropertyMetadata(true, OnPropertyIsStateValidChanged, OnPropertyIsStateValidCoerceValue));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsEmptyProperty
        /// </summary>
        public static readonly DependencyProperty IsEmptyProperty = DependencyProperty.Register("IsEmpty", typeof(bool), typeof(FilterBase), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsValidOrNotAppliedProperty
        /// </summary>
        public static readonly DependencyProperty IsValidOrNotAppliedProperty = DependencyProperty.Register("IsValidOrNotApplied", typeof(bool), typeof(FilterBase), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="DependencyProperty"/> PriorityProperty
        /// </summary>
        public static readonly DependencyProperty PriorityProperty = DependencyProperty.Register("Priority", typeof(int), typeof(FilterBase));

        /// <summary>
        /// <see cref="DependencyProperty"/> SummaryProperty
        /// </summary>
        public static readonly DependencyProperty SummaryProperty = DependencyProperty.Register("Summary", typeof(string), typeof(FilterBase), new PropertyMetadata(string.Empty, OnPropertySummaryChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> ShortSummaryProperty
        /// </summary>
        public static readonly DependencyProperty ShortSummaryProperty = DependencyProperty.Register("ShortSummary", typeof(string), typeof(FilterBase));

        /// <summary>
        /// <see cref="DependencyProperty"/> TitleProperty
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FilterBase));

        /// <summary>
        /// <see cref="DependencyProperty"/> ValueProperty
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(FilterBase), new PropertyMetadata(OnPropertyValueChanged));

        #endregion DependencyProperties

        #region Private Fields

        private readonly ObservableCollection<Warning> m_warnings = new ObservableCollection<Warning>();
        private bool m_isInitialized;
        private bool m_isInitializing;
        private object m_reportFilter;

        #endregion Private Fields

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterBase"/> class.
        /// </summary>
        public FilterBase()
        {
            MemoryProfiler.AddInstance(this);

            InitializeBindings();
        }

        #endregion Public Constructor

        #region Protected Properties

        /// <summary>
        /// Gets a value indicating whether we are in the process of initializing.
        /// </summary>
        protected bool IgnoreEvents
        {
            get { return m_isInitializing || SettingParameters; }
        }

        /// <summary>
        /// Gets or sets filter by parameters.
        /// </summary>
        protected Func<object, bool> ParametersFilter { get; set; }

        /// <summary>
        /// Gets the connection to the server.
        /// </summary>
        protected IDatastoreProxy Proxy
        {
            get { return Workspace.Proxy; }
        }

        /// <summary>
        /// Gets or sets the workspace that this filter belongs to.
        /// </summary>
        protected IWorkspace Workspace { get; set; }

        #endregion Protected Properties

        #region Public Events

        /// <summary>
        /// Occurs when the filter requests the report to be launched.
        /// </summary>
        public event EventHandler LaunchReport;

        /// <summary>
        /// Occurs when the value of the filter changes.
        /// </summary>
        public event EventHandler ValueChanged;

        #endregion Public Events

        #region Public DependencyProperty Wrapper

        /// <summary>
        /// Gets or sets the message displayed when report is launched and not associated with filter
        /// </summary>
        public string AbortMessage
        {
            get { return (string)GetValue(AbortMessageProperty); }
            set { SetValue(AbortMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the filter name.
        /// </summary>
        public string FilterName { get; set; }

        /// <summary>
        /// Gets or sets the icon of the filter.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the filter is applied to the report.
        /// </summary>
        public bool IsApplied
        {
            get { return (bool)GetValue(IsAppliedProperty); }
            set { SetValue(IsAppliedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating if the filter is collapsable.
        /// </summary>
        public bool IsCollapsable
        {
            get { return (bool)GetValue(IsCollapsableProperty); }
            set { SetValue(IsCollapsableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the filter is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating wheter this filter is mandatory.
        /// </summary>
        public bool IsMandatory
        {
            get { return (bool)GetValue(IsMandatoryProperty); }
            set { SetValue(IsMandatoryProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the filter can be resized.
        /// </summary>
        public bool IsResizable
        {
            get { return (bool)GetValue(IsResizableProperty); }
            set { SetValue(IsResizableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the state of the filter is valid.
        /// </summary>
        public bool IsStateValid
        {
            get { return (bool)GetValue(IsStateValidProperty); }
            set { SetValue(IsStateValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content of the filter is empty or deactivated.
        /// </summary>
        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            set { SetValue(IsEmptyProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the filter is stretchable to fill all the extra space that might be available.
        /// </summary>
        public virtual bool IsStretchable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the priority of the filter for display.
        /// </summary>
        public int Priority
        {
            get { return (int)GetValue(PriorityProperty); }
            set { SetValue(PriorityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the filter for the report.
        /// </summary>
        public object ReportFilter
        {
            get
            {
                return m_reportFilter;
            }
            set
            {
                if (value != m_reportFilter)
                {
                    m_reportFilter = value;
                    OnAttached();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether parameters are being set
        /// </summary>
        public bool SettingParameters { get; set; }

        /// <summary>
        /// Gets the filter summary.
        /// There are two summaries, Html and non Html.
        /// </summary>
        public string Summary
        {
            get { return (string)GetValue(SummaryProperty); }
            protected set { SetValue(SummaryProperty, value); }
        }

        /// <summary>
        /// Gets the filter summary.
        /// There are two summaries, Html and non Html.
        /// </summary>
        public string ShortSummary
        {
            get { return (string)GetValue(ShortSummaryProperty); }
            protected set { SetValue(ShortSummaryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title the filter.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the criteria for the filter to match.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion Public DependencyProperty Wrapper

        #region Public Properties

        /// <summary>
        /// Gets the warnings generated if this filter is not applied or not filled properly.
        /// </summary>
        public ObservableCollection<Warning> Warnings
        {
            get { return m_warnings; }
        }

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Be performance end setup
        /// </summary>
        public void BeginSetup()
        {
            m_isInitializing = true;
        }

        /// <summary>
        /// Be performance end setup
        /// </summary>
        public void EndSetup()
        {
            if (!m_isInitialized)
            {
                InitializeValue();
                UpdateWarnings();
                RefreshIsEmpty();
                IsApplied = Value != null;
                m_isInitialized = true;
            }
            m_isInitializing = false;
        }

        /// <summary>
        /// Initializes the filter with a workspace.
        /// </summary>
        /// <param name="workspace">The workspace that this filter is bound to.</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Returns a value indicating whetere or not this filter can be applied on the connected system.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsFilterValidforSystem()
        {
            return true;
        }

        /// <summary>
        /// Returns if initialize needs to get called.
        /// </summary>
        /// <param name="workspace">The workspace that this filter is bound to.</param>
        /// <returns>if initialize needs to get called.</returns>
        public bool RequireInitialize(IWorkspace workspace)
        {
            return Workspace != workspace;
        }

        /// <summary>
        /// Resets the filter.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Sets the filter predicate.
        /// </summary>
        /// <param name="paramsFilter">The filter predicate.</param>
        public virtual void SetParameterFilter(Func<object, bool> paramsFilter)
        {
            ParametersFilter = paramsFilter;
        }

        /// <summary>
        /// Sets parameters for databinding.
        /// </summary>
        /// <param name="objParams">The parameters to set.</param>
        public virtual void SetParameters(params object[] objParams)
        {
        }

        /// <summary>
        /// Verify if required license are available for filter editor control
        /// </summary>
        /// <returns>
        /// true if license are valid or missing license check is not needed
        /// </returns>
        public virtual bool VerifyLicense()
        {
            return true;
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Initializes the value of the filter.
        /// </summary>
        protected virtual void InitializeValue()
        {
        }

        /// <summary>
        /// Callback to validate the value coming from the engine.
        /// </summary>
        protected virtual bool OnIsAppliedCoerceValue(bool proposedValue)
        {
            return proposedValue;
        }

        /// <summary>
        /// Callback to validate the value coming from the engine.
        /// </summary>
        /// <param name="proposedValue"></param>
        /// <returns></returns>
        protected virtual bool OnIsStateValidCoerceValue(bool proposedValue)
        {
            if (!IsMandatory && !IsApplied)
            {
                return true;
            }

            return proposedValue;
        }

        /// <summary>
        /// Refreshes the value of the filter.
        /// </summary>
        protected virtual void RefreshValue()
        {
        }

        /// <summary>
        /// Refreshes the value of IsEmpty
        /// </summary>
        protected virtual void RefreshIsEmpty()
        {
        }

        /// <summary>
        /// Updates the warnings that are generated by the filter.
        /// </summary>
        protected virtual void UpdateWarnings()
        {
        }

        /// <summary>
        /// Updates the filter summary.
        /// </summary>
        protected virtual void UpdateSummary()
        {
        }

        /// <summary>
        /// Validates the state of the filter.
        /// </summary>
        protected virtual void ValidateState()
        {
        }

        #endregion Protected methods

        #region Internal Methods

        /// <summary>
        /// Validates the state of the <see cref="IsExpanded"/> property.
        /// </summary>
        internal void RefreshIsExpanded()
        {
            IsExpanded = IsApplied;
        }

        #endregion Internal Methods

        #region Protected Methods

        /// <summary>
        /// Occurs when the report filter is attached to the filter.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Occurs when the <see cref="IsApplied"/> property changes.
        /// </summary>
        protected virtual void OnIsAppliedChanged()
        {
            ValidateState();
            UpdateWarnings();
            RefreshIsExpanded();
        }

        /// <summary>
        /// Occurs when the <see cref="IsExpanded"/> property changes.
        /// </summary>
        protected virtual void OnIsExpandedChanged()
        {
        }

        /// <summary>
        /// Occurs when the <see cref="IsStateValid"/> property changes.
        /// </summary>
        protected virtual void OnIsStateValidChanged()
        {
        }

        /// <summary>
        /// Raises the <see cref="LaunchReport"/> event.
        /// </summary>
        protected void OnLaunchReport()
        {
            if (LaunchReport != null)
            {
                LaunchReport(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="Value"/> property changes.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            ValidateState();
            UpdateWarnings();
            RefreshIsEmpty();

            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        #endregion Protected Methods

        #region Static Event Handlers

        /// <summary>
        /// Occurs when the <see cref="IsApplied"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsAppliedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterBase;
            if (filter != null)
            {
                filter.RefreshValue();
                filter.OnIsAppliedChanged();
            }
        }

        /// <summary>
        /// Occurs when the <see cref="IsExpanded"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterBase;
            if (filter != null)
            {
                filter.OnIsExpandedChanged();
            }
        }

        /// <summary>
        /// Occurs when the <see cref="IsMandatory"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsMandatoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterBase;
            //Mandatory filter are not collapsable
            if (filter != null && filter.IsMandatory)
            {
                filter.IsCollapsable = false;
            }
        }

        /// <summary>
        /// Occurs when the <see cref="IsStateValid"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsStateValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterBase;
            if (filter != null)
            {
                filter.OnIsStateValidChanged();
            }
        }

        /// <summary>
        /// Occurs when the <see cref="Value"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterBase;
            if (filter != null)
            {
                if (filter.IgnoreEvents)
                {
                    return;
                }

                filter.OnValueChanged();
            }
        }

        /// <summary>
        /// Occurs when the <see cref="SummaryProperty"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertySummaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterBase;
            if (filter != null)
            {
                filter.ShortSummary = e.NewValue as string;
            }
        }

        /// <summary>
        /// Occurs when the <see cref="IsApplied"/>'s dependency property coerce value is called.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        private static object OnPropertyIsAppliedCoerceValue(DependencyObject d, object baseValue)
        {
            var filter = d as FilterBase;
            if (filter != null && baseValue is bool)
            {
                return filter.OnIsAppliedCoerceValue((bool)baseValue);
            }

            return baseValue;
        }
        /// <summary>
        /// Occurs when the <see cref="IsStateValid"/>'s dependency property coerce value is called.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        private static object OnPropertyIsStateValidCoerceValue(DependencyObject d, object baseValue)
        {
            var filter = d as FilterBase;
            if (filter != null && baseValue is bool)
            {
                return filter.OnIsStateValidCoerceValue((bool)baseValue);
            }

            return baseValue;
        }
        #endregion Static Event Handlers

        #region Bindings

        /// <summary>
        /// Initializes the data bindings for this control.
        /// </summary>
        private void InitializeBindings()
        {
            MultiBinding binding = new MultiBinding();
            binding.Converter = new OrMultiValueConverter();

            Binding stateBinding = new Binding();
            stateBinding.Source = this;
            stateBinding.Path = new PropertyPath(IsStateValidProperty);
            binding.Bindings.Add(stateBinding);

            Binding isAppliedNotBinding = new Binding();
            isAppliedNotBinding.Source = this;
            isAppliedNotBinding.Path = new PropertyPath(IsAppliedProperty);
            isAppliedNotBinding.Converter = new NotConverter();
            binding.Bindings.Add(isAppliedNotBinding);

            SetBinding(IsValidOrNotAppliedProperty, binding);
        }

        #endregion Bindings

        #region IDisposable

        /// <summary>
        /// Dispose the filter
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose the filter
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Clear bindings
                BindingOperations.ClearBinding(this, IsValidOrNotAppliedProperty);
                BindingOperations.ClearBinding(this, AbortMessageProperty);

                m_reportFilter = null;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="FilterBase"/> class.
        /// </summary>
        ~FilterBase()
        {
            //Because this is a UserControl we are not sure the Dispose will ever be call
            //so just to be safe we also call it in the finalizer
            Dispose(false);

            MemoryProfiler.RemoveInstance(this);
        }

        #endregion IDisposable
    }
}
