/*
 * Stores one typed input value for a macro run and raises ValueModified whenever that value
 * changes. Build chooses a private generic subclass whose Value dependency property is typed for
 * int, Guid, bool, double, DateTime or string, and records the requested type separately in
 * ProxyParameterType. Writes to Value go through the WPF property system, which calls
 * OnValuePropertyChanged, which calls OnValueChanged to raise the event. Name, ProxyParameter and
 * Workspace are set by callers after construction, and only Name is read here, in the tooltip. As
 * DependencyObject instances, these objects must be read and written on the thread that created
 * them.
 */
using System;
using System.Windows;

using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

// ReSharper disable once CheckNamespace
namespace Lantedor.Platform.Windows.Controls.Macro
{
    /// <summary>
    /// A router for the execution parameters
    /// </summary>
    public abstract class ExecutionParameter : DependencyObject, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionParameter"/> class.
        /// </summary>
        /// <param name="type">The type of the parameter</param>
        protected ExecutionParameter(Type type)
        {
            // Only constructors can set this, through the private setter, so the type stays fixed
            // for the object's lifetime. The registered default of typeof(string) is always
            // replaced here.
            ProxyParameterType = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionParameter"/> class.
        /// </summary>
        /// <param name="type">The type of the value</param>
        /// <param name="name">The name of the parameter</param>
        protected ExecutionParameter(Type type, string name)
            : this(type)
        {
            // Name is a plain CLR property, so changing it later raises no change notification.
            Name = name;
        }

        #region Methods

        /// <summary>
        /// Builds parameter based on given type
        /// </summary>
        public static ExecutionParameter Build(Type type)
        {
            ExecutionParameter newExecutionParameter = null;
            // Only exact type matches count, so a subtype or a nullable form such as int? falls
            // through to the final branch.
            if (type == typeof(int))
            {
                newExecutionParameter = new InternalExecutionParameter<int>(type);
            }
            else if (type == typeof(Guid))
            {
                newExecutionParameter = new InternalExecutionParameter<Guid>(type);
            }
            else if (type == typeof(bool))
            {
                newExecutionParameter = new InternalExecutionParameter<bool>(type);
            }
            else if (type == typeof(double))
            {
                newExecutionParameter = new InternalExecutionParameter<double>(type);
            }
            else if (type == typeof(DateTime))
            {
                newExecutionParameter = new InternalExecutionParameter<DateTime>(type);
            }
            else if (type == typeof(string))
            {
                newExecutionParameter = new InternalExecutionParameter<string>(type);
            }
            else
            {
                // Any other requested type, for example decimal, still gets string storage, while
                // ProxyParameterType keeps decimal. Callers must then hand Value a string, because
                // the property is registered as string.
                newExecutionParameter = new InternalExecutionParameter<string>(type);
            }
            // Every branch assigns an instance, so the result is never null.
            return newExecutionParameter;
        }

        #endregion Methods

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when the value has been modified.
        /// </summary>
        public event EventHandler ValueModified;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public abstract object Value { get; set; }

        /// <summary>
        /// Identifies the <see cref="ProxyParameterType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProxyParameterTypeProperty =
            DependencyProperty.Register(
                "ProxyParameterType",
                typeof(Type),
                typeof(ExecutionParameter),
                new PropertyMetadata(typeof(string)));

        /// <summary>
        /// Identifies the <see cref="Workspace"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(ExecutionParameter));

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the parameter tooltip.
        /// </summary>
        /// <value>
        /// The parameter tooltip.
        /// </value>
        public string ParameterTooltip
        {
            get
            {
                // Uses the short type name without its namespace. For example, type int and Name
                // "Count" give "Int32 Count". A null Name leaves only the type name and a trailing
                // space.
                return string.Format("{0} {1}", ProxyParameterType.Name, Name);
            }
        }

        /// <summary>
        /// Gets or sets the proxy parameter.
        /// </summary>
        /// <value>
        /// The proxy parameter.
        /// </value>
        public Lantedor.Sentinel.Common.XmlBusinessObjects.Macro.ExecutionContext.ExecutionParameter ProxyParameter { get; set; }

        /// <summary>
        /// Gets or sets the type of the proxy parameter.
        /// </summary>
        /// <value>
        /// The type of the proxy parameter.
        /// </value>
        public Type ProxyParameterType
        {
            get
            {
                // Reads back the type passed to the constructor, not the runtime type of Value,
                // which differs in the string fallback case.
                return (Type)GetValue(ProxyParameterTypeProperty);
            }

            private set
            {
                SetValue(ProxyParameterTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the workspace.
        /// </summary>
        /// <value>
        /// The workspace.
        /// </value>
        public IWorkspace Workspace
        {
            get
            {
                // The interface is stored unchanged. The shown code never reads it.
                return (IWorkspace)GetValue(WorkspaceProperty);
            }

            set
            {
                SetValue(WorkspaceProperty, value);
            }
        }

        #endregion Properties

        #region Delegates and Events

        /// <summary>
        /// Called when the value has been modified.
        /// </summary>
        private void OnValueChanged()
        {
            // With no subscribers nothing happens. The handler list is read twice, once for the
            // check and once for the call.
            if (ValueModified != null)
            {
                // Sends no details. Handlers read Value from the sender to get the new content.
                ValueModified(this, EventArgs.Empty);
            }
        }

        #endregion Delegates and Events

        #region Internal methods

        /// <summary>
        /// Function called when the value is changed.
        /// </summary>
        /// <param name="d">Dependency Object.</param>
        /// <param name="e">Event arguments.</param>
        protected static void OnValuePropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this static callback for any owner type registered with it. The cast skips
            // objects that are not ExecutionParameter instances.
            ExecutionParameter ex = d as ExecutionParameter;
            if (ex != null)
            {
                // WPF calls back only when the effective value really changes, so setting the same
                // value again raises no ValueModified.
                ex.OnValueChanged();
            }
        }

        #endregion Internal methods

        #region Implements IDisposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // The base Dispose(bool) releases nothing. The typed subclass does not override it, so
            // disposing only stops the finalizer.
            Dispose(true);
            // Keeps the finalizer from calling Dispose(false) after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ExecutionParameter"/> class.
        /// </summary>
        ~ExecutionParameter()
        {
#pragma warning disable CC0061
            // ReSharper disable once InconsistentNaming
            Dispose(false);
#pragma warning restore CC0061
        }

        #endregion Implements IDisposable

        /// <summary>
        /// A router for the transaction execution parameters
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        private class InternalExecutionParameter<T> : ExecutionParameter
        {
            #region Properties

            /// <summary>
            /// Identifies the <see cref="Value"/> dependency property.
            /// </summary>
            public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register(
                    "Value",
                    typeof(T),
                    typeof(InternalExecutionParameter<T>),
                    new PropertyMetadata(OnValuePropertyChanged));

            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            /// <value>
            /// The value.
            /// </value>
            public override object Value
            {
                get
                {
                    // Each closed generic type, such as InternalExecutionParameter<int>, has its
                    // own static ValueProperty, so "Value" is registered once per T without name
                    // clashes.
                    return (T)GetValue(ValueProperty);
                }

                set
                {
                    // The property system checks value against T, so passing an int to a
                    // string-backed parameter throws ArgumentException instead of being converted.
                    // A real change then triggers OnValuePropertyChanged and so ValueModified.
                    SetValue(ValueProperty, value);
                }
            }

            #endregion Properties

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="InternalExecutionParameter{T}"/> class.
            /// </summary>
            /// <param name="type">The type.</param>
            public InternalExecutionParameter(Type type)
                : base(type)
            {
            }

            #endregion Constructors
        }
    }
}
