using System;
using System.Windows;
using System.Windows.Data;
using Lantedor.Workspace;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    /// <summary>
    /// Base of a component that the pages of a monitor share, such as its map engine. It lives beside its monitor, binds
    /// to it (the monitor is its data context), is created when the workspace initializes it and serves the monitor's
    /// pages until it is disconnected.
    /// </summary>
    public abstract class SharedComponent : FrameworkElement, Lantedor.Epsilon.Common.Interfaces.SharedComponents.ISharedComponent, Lantedor.Workspace.SharedComponents.ISharedComponent, IWorkspaceExtension, IDisposable
    {
        #region Fields

        private bool m_isInUse;

        #endregion

        #region Constructor

        protected SharedComponent(Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor monitor)
        {
            DataContext = monitor;
        }

        #endregion

        #region Events

        public event EventHandler IsInUseChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the workspace that initialized the component.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the kind of the component (one of SharedComponents).
        /// </summary>
        public abstract Guid Type { get; }

        /// <summary>
        /// Gets the priority of the component among the components of its kind: the highest one is used.
        /// </summary>
        public virtual int Priority
        {
            get { return 0; }
        }

        public bool IsCreated { get; private set; }

        public bool IsInUse
        {
            get { return m_isInUse; }
            protected set
            {
                if (value != m_isInUse)
                {
                    m_isInUse = value;
                    IsInUseChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the component the first time, then puts it in use.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
            if (!IsCreated)
            {
                Create();
                IsCreated = true;
            }
            IsInUse = true;
        }

        /// <summary>
        /// Takes the component out of use.
        /// </summary>
        public virtual void Disconnect()
        {
            IsInUse = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Create();

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disconnect();
                BindingOperations.ClearAllBindings(this);
            }
        }

        #endregion
    }
}
