// Stand-in for the WPF toolkit's drag and drop manager (not available here): drags the rows of a list box and
// reports drags and drops over its rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Windows.Controls.DragDropManager
{
    public class ListBoxDragDropManager<T> : IDisposable where T : class
    {
        private readonly ListBox m_listBox;
        private Point? m_dragStart;
        private T m_pressedItem;
        private bool m_isDragging;
        private DragAdorner m_adorner;

        public ListBoxDragDropManager(ListBox listBox)
        {
            m_listBox = listBox ?? throw new ArgumentNullException(nameof(listBox));
            Enabled = true;
            m_listBox.AllowDrop = true;
            m_listBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            m_listBox.PreviewMouseMove += OnPreviewMouseMove;
            m_listBox.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
            m_listBox.DragEnter += OnDragEnter;
            m_listBox.DragOver += OnDragOver;
            m_listBox.DragLeave += OnDragLeave;
            m_listBox.Drop += OnDrop;
        }

        public event BeforeDragHandler BeforeDrag;
        public event EventHandler BeforeCreateDragAdorner;
        public event EventHandler DragCompleted;
        public event EventHandler<ProcessDragEnterEventArgs<T>> ProcessDragEnter;
        public event EventHandler ProcessDragLeave;
        public event EventHandler<ProcessDragOverEventArgs<T>> ProcessDragOver;
        public event EventHandler<ProcessDropEventArgs<T>> ProcessDrop;

        public bool AllowsMultipleSelection { get; set; }

        public UIElement DragAdornerContent { get; set; }

        public bool Enabled { get; set; }

        public bool ShowDragAdorner { get; set; }

        public void Dispose()
        {
            m_listBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            m_listBox.PreviewMouseMove -= OnPreviewMouseMove;
            m_listBox.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
            m_listBox.DragEnter -= OnDragEnter;
            m_listBox.DragOver -= OnDragOver;
            m_listBox.DragLeave -= OnDragLeave;
            m_listBox.Drop -= OnDrop;
            RemoveAdorner();
        }

        private T GetItemAt(Point position)
        {
            var element = m_listBox.InputHitTest(position) as DependencyObject;
            while (element != null && !(element is ListBoxItem))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element == null ? null : m_listBox.ItemContainerGenerator.ItemFromContainer(element) as T;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(m_listBox);
            m_pressedItem = GetItemAt(position);
            m_dragStart = m_pressedItem != null ? position : (Point?)null;
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_dragStart = null;
            m_pressedItem = null;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!Enabled || m_isDragging || m_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(m_listBox) - m_dragStart.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            List<T> items = AllowsMultipleSelection && m_listBox.SelectedItems.Contains(m_pressedItem)
                ? m_listBox.SelectedItems.OfType<T>().ToList()
                : new List<T> { m_pressedItem };
            object source = items.Count == 1 ? (object)items[0] : items;

            object data;
            bool cancel = false;
            if (BeforeDrag != null)
            {
                data = BeforeDrag(source, out cancel);
            }
            else
            {
                data = new DataObject(typeof(List<T>), items);
            }
            m_dragStart = null;
            if (cancel || data == null)
            {
                return;
            }
            if (!(data is IDataObject))
            {
                var dataObject = new DataObject(data);
                dataObject.SetData(typeof(List<T>), items);
                data = dataObject;
            }
            else if (data is DataObject dataObject && !dataObject.GetDataPresent(typeof(List<T>)))
            {
                dataObject.SetData(typeof(List<T>), items);
            }

            m_isDragging = true;
            try
            {
                if (ShowDragAdorner)
                {
                    BeforeCreateDragAdorner?.Invoke(items, EventArgs.Empty);
                    ShowAdorner();
                }
                DragDrop.DoDragDrop(m_listBox, data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
            finally
            {
                m_isDragging = false;
                RemoveAdorner();
                DragCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        private List<T> GetDataItems(IDataObject data)
        {
            if (data == null)
            {
                return new List<T>();
            }
            if (data.GetDataPresent(typeof(List<T>)))
            {
                return data.GetData(typeof(List<T>)) as List<T>;
            }
            if (data.GetDataPresent(typeof(T)))
            {
                return new List<T> { (T)data.GetData(typeof(T)) };
            }
            return new List<T>();
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            var args = new ProcessDragEnterEventArgs<T>(e, GetDataItems(e.Data), GetItemAt(e.GetPosition(m_listBox)), e.AllowedEffects);
            ProcessDragEnter?.Invoke(this, args);
            e.Effects = args.Effects;
            e.Handled = true;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            var args = new ProcessDragOverEventArgs<T>(e, GetDataItems(e.Data), GetItemAt(e.GetPosition(m_listBox)), e.AllowedEffects);
            ProcessDragOver?.Invoke(this, args);
            e.Effects = args.Effects;
            if (m_adorner != null)
            {
                m_adorner.SetPosition(e.GetPosition(m_listBox));
            }
            e.Handled = true;
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            ProcessDragLeave?.Invoke(this, EventArgs.Empty);
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var args = new ProcessDropEventArgs<T>(e, GetDataItems(e.Data), GetItemAt(e.GetPosition(m_listBox)), e.AllowedEffects);
            ProcessDrop?.Invoke(this, args);
            e.Effects = args.Effects;
            e.Handled = true;
        }

        private void ShowAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(m_listBox);
            if (layer != null && DragAdornerContent != null)
            {
                m_adorner = new DragAdorner(m_listBox, DragAdornerContent);
                layer.Add(m_adorner);
            }
        }

        private void RemoveAdorner()
        {
            if (m_adorner != null)
            {
                AdornerLayer.GetAdornerLayer(m_listBox)?.Remove(m_adorner);
                m_adorner = null;
            }
        }

        private sealed class DragAdorner : Adorner
        {
            private readonly UIElement m_content;
            private Point m_position;

            public DragAdorner(UIElement adornedElement, UIElement content)
                : base(adornedElement)
            {
                m_content = content;
                IsHitTestVisible = false;
                AddVisualChild(m_content);
            }

            public void SetPosition(Point position)
            {
                m_position = position;
                InvalidateArrange();
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => m_content;

            protected override Size MeasureOverride(Size constraint)
            {
                m_content.Measure(constraint);
                return m_content.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                m_content.Arrange(new Rect(m_position, m_content.DesiredSize));
                return finalSize;
            }
        }
    }
}
