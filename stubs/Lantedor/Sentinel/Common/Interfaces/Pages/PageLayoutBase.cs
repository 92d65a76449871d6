// Stand-in for the workspace host's page base (the host framework is not here): a page (task) of the workspace, which
// the workspace saves and restores through its serialization data.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Commands;
using Lantedor.Synergis.Windows.Data.Commands;
using Lantedor.Workspace.Commands;

namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    public abstract class PageLayoutBase : DependencyObject, IDisposable, Lantedor.Workspace.Pages.IPage
    {
        private readonly CommandThunkHelper m_commandThunkHelper = new CommandThunkHelper();
        private string m_name;

        /// <summary>
        /// The workspace the page belongs to.
        /// </summary>
        public IWorkspace Workspace { get; set; }

        /// <summary>
        /// The name of the page.
        /// </summary>
        public virtual string Name
        {
            get { return m_name; }
            set { m_name = OnNameCoerceValue(value); }
        }

        /// <summary>
        /// Whether the user may rename the page.
        /// </summary>
        public virtual bool IsRenamable => true;

        /// <summary>
        /// Whether Initialize has readied the page.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Whether the page changed since it was saved.
        /// </summary>
        public bool IsDirty { get; set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Restores the page from saved data.
        /// </summary>
        protected virtual void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            Name = data.Name;
        }

        /// <summary>
        /// Fills the data the page is saved as.
        /// </summary>
        protected virtual void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            data.Name = Name;
        }

        /// <summary>
        /// The view of the page; a page initialized without one gets the view that CreateView makes.
        /// </summary>
        public UIElement View { get; protected set; }

        FrameworkElement Lantedor.Workspace.Pages.IPage.View => View as FrameworkElement;

        public bool ShowTilesOnly { get; set; }

        public bool IsFullscreenVideo { get; set; }

        /// <summary>
        /// Whether the page is shown in the active monitor.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Whether the workspace saves the page with its tasks: a page that names its serialization data type is saved.
        /// </summary>
        public virtual bool IsSerializable => GetType().IsDefined(typeof(Lantedor.Epsilon.Common.Interfaces.Serialization.SerializationServiceSurrogateAttribute), true);

        /// <summary>
        /// Readies the page once the workspace has given it its Workspace.
        /// </summary>
        public virtual void Initialize()
        {
            ApplyDefaultResources();
            AddCommandHandlers();
            if (View == null)
            {
                View = CreateView();
            }
            IsInitialized = true;
        }

        /// <summary>
        /// Gives the page its default resources (its name...) before its view is made.
        /// </summary>
        protected virtual void ApplyDefaultResources()
        {
        }

        /// <summary>
        /// Registers the handlers of the workspace commands the page carries out (AddCommandHandler).
        /// </summary>
        protected virtual void AddCommandHandlers()
        {
        }

        /// <summary>
        /// Has the page evaluate and carry out a workspace command while it is active.
        /// </summary>
        protected void AddCommandHandler(Guid commandId, Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluateCommand, Action<IWorkspaceCommand, ExecuteCommandEventArgs> executeCommand)
        {
            m_commandThunkHelper.AddCommandHandler(new CommandHandler(commandId, evaluateCommand, executeCommand));
        }

        /// <summary>
        /// Coerces a name given to the page.
        /// </summary>
        protected virtual string OnNameCoerceValue(string proposedName)
        {
            return proposedName;
        }

        /// <summary>
        /// Called when the page is about to close; true keeps it open.
        /// </summary>
        protected virtual bool OnClosing()
        {
            return false;
        }

        /// <summary>
        /// Called when the page becomes active or inactive.
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>
        /// Makes the view of a page that has none; a page that makes none shows nothing.
        /// </summary>
        protected virtual UIElement CreateView()
        {
            return null;
        }

        public virtual void OnActivated(Lantedor.Workspace.Monitors.IMonitor monitor)
        {
            IsActive = true;
            if (Workspace != null && Workspace.CommandManager != null)
            {
                m_commandThunkHelper.Subscribe(Workspace.CommandManager);
            }
            OnIsActiveChanged();
        }

        public virtual void OnDeactivated(Lantedor.Workspace.Monitors.IMonitor monitor)
        {
            IsActive = false;
            m_commandThunkHelper.Unsubscribe();
            OnIsActiveChanged();
        }

        /// <summary>
        /// The data the page is saved as: an instance of the type its SerializationServiceSurrogate attribute names.
        /// </summary>
        public virtual object SerializeSurrogate()
        {
            var attribute = (Lantedor.Epsilon.Common.Interfaces.Serialization.SerializationServiceSurrogateAttribute)Attribute.GetCustomAttribute(
                GetType(), typeof(Lantedor.Epsilon.Common.Interfaces.Serialization.SerializationServiceSurrogateAttribute), true);
            var data = attribute != null
                ? (PageLayoutBaseSerializationData)Activator.CreateInstance(attribute.Type, true)
                : new PageLayoutBaseSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <summary>
        /// Restores the page from the data it was saved as.
        /// </summary>
        public virtual object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            var data = obj as PageLayoutBaseSerializationData;
            if (data != null)
            {
                ApplySerializationData(data);
            }
            return this;
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                m_commandThunkHelper.Unsubscribe();
                Dispose(true);
                IsDisposed = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
