using Lantedor.Sentinel.Common.XmlBusinessObjects.Macro;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;


namespace Lantedor.Platform.Windows.Controls.Macro
{
    /// <summary>
    /// Summary for ExecutionContextWindow.
    /// </summary>
	public partial class ExecutionContextWindow : Lantedor.Windows.Controls.CustomWindow.CustomWindow
    {
        private readonly IWorkspace m_workspace;
        private readonly ExecutionContext m_executionContext;

        /// <summary>
        /// Gets the execution context.
        /// </summary>
        /// <value>
        /// The execution context.
        /// </value>
        public ExecutionContext ExecutionContext
        {
            get { return m_executionContext; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can close it's window.
        /// </summary>
        public bool CanCloseWindow
        {
            get { return m_btnOk.IsEnabled; }
            set { m_btnOk.IsEnabled = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionContextWindow"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="executionContext">The execution context.</param>
        public ExecutionContextWindow(IWorkspace workspace, ExecutionContext executionContext)
        {
            InitializeComponent();

            m_workspace = workspace;
            m_executionContext = executionContext.Clone();

            m_executionParameterPanel.Modified += OnExecutionParameterModified;
            Loaded += OnLoaded;

        }


        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            m_executionParameterPanel.Modified -= OnExecutionParameterModified;
            m_btnOk.IsEnabled = false;

            base.OnClosing(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_executionParameterPanel.InitializeControl(m_workspace);
            m_executionParameterPanel.ExecutionContext = m_executionContext;
        }

        private void OnButtonOKClick(object sender, RoutedEventArgs e)
        {
            m_btnOk.IsEnabled = false;
            DialogResult = true;
            Close();
        }

        private void OnExecutionParameterModified(object sender, EventArgs e)
        {
            if (!m_btnOk.IsEnabled)
                m_btnOk.IsEnabled = true;
        }
    }
}
