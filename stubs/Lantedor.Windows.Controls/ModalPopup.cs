// Stand-in for the WPF toolkit (not available here): a popup shown modally in the adorner layer of its owner
// window, over a dimmed background, until it is closed.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class ModalPopup : ContentControl, IDisposable
    {
        private AdornerContentPresenter m_presenter;
        private UIElement m_decoratorOwner;
        private bool m_isDisposed;

        public ModalPopup()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }

        public event EventHandler Closed;

        public bool IsOpen => m_presenter != null;

        public Window Owner { get; set; }

        /// <summary>
        /// The workspace given to Initialize.
        /// </summary>
        protected object Workspace { get; private set; }

        public void Initialize(object workspace)
        {
            Workspace = workspace;
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        public virtual void Show()
        {
            if (IsOpen)
            {
                return;
            }
            Window owner = Owner ?? Application.Current?.MainWindow;
            m_decoratorOwner = owner?.Content as UIElement;
            if (m_decoratorOwner == null)
            {
                throw new InvalidOperationException("A modal popup needs an owner window with a content.");
            }
            var background = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
            background.Children.Add(this);
            m_presenter = new AdornerContentPresenter(m_decoratorOwner, background);
            if (!AddToAdornerLayer(m_decoratorOwner, m_presenter))
            {
                background.Children.Remove(this);
                m_presenter = null;
                throw new InvalidOperationException("The owner window has no adorner layer.");
            }
            Focus();
        }

        public virtual void Close()
        {
            if (m_presenter != null)
            {
                RemoveFromAdornerLayer(m_decoratorOwner, m_presenter);
                ((Panel)Parent)?.Children.Remove(this);
                m_presenter = null;
                m_decoratorOwner = null;
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual bool AddToAdornerLayer(UIElement decoratorOwner, AdornerContentPresenter adornerContentPresenter)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratorOwner);
            if (layer == null)
            {
                return false;
            }
            layer.Add(adornerContentPresenter);
            return true;
        }

        protected virtual bool RemoveFromAdornerLayer(UIElement decoratorOwner, AdornerContentPresenter adornerContentPresenter)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratorOwner);
            if (layer == null)
            {
                return false;
            }
            layer.Remove(adornerContentPresenter);
            return true;
        }

        public void Dispose()
        {
            if (!m_isDisposed)
            {
                m_isDisposed = true;
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
