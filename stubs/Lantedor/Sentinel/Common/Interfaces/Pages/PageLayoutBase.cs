// Stand-in for the workspace host's page base (the host framework is not here): a page (task) of the workspace, which
// the workspace saves and restores through its serialization data.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    public abstract class PageLayoutBase : DependencyObject, IDisposable, Lantedor.Workspace.Pages.IPage
    {
        /// <summary>
        /// The workspace the page belongs to.
        /// </summary>
        public IWorkspace Workspace { get; set; }

        /// <summary>
        /// The name of the page.
        /// </summary>
        public virtual string Name { get; set; }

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
            if (View == null)
            {
                View = CreateView();
            }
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
        }

        public virtual void OnDeactivated(Lantedor.Workspace.Monitors.IMonitor monitor)
        {
            IsActive = false;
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
                Dispose(true);
                IsDisposed = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
