// Stand-in for the WPF toolkit (not available here): a list box whose items the user drags to reorder them, to move
// them into another such list (of the same item type) or out of it. The events tell what the drop did; DragItem and the
// two indexes tell which item and where.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class ReorderableListBox : ListBox, IDisposable
    {
        public static readonly RoutedEvent ItemInsertedEvent = EventManager.RegisterRoutedEvent("ItemInserted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReorderableListBox));

        public static readonly RoutedEvent ItemRemovedDropHandledEvent = EventManager.RegisterRoutedEvent("ItemRemovedDropHandled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReorderableListBox));

        public static readonly RoutedEvent ItemsReorderedEvent = EventManager.RegisterRoutedEvent("ItemsReordered", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReorderableListBox));

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = ScrollViewer.VerticalScrollBarVisibilityProperty.AddOwner(typeof(ReorderableListBox));

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = ScrollViewer.HorizontalScrollBarVisibilityProperty.AddOwner(typeof(ReorderableListBox));

        private const string DataFormat = "ReorderableListBoxItem";

        private Type m_itemType = typeof(object);
        private Point m_dragStart;

        public ReorderableListBox()
        {
            AllowDrop = true;
            DragItemIndexesReset();
        }

        public event RoutedEventHandler ItemInserted
        {
            add { AddHandler(ItemInsertedEvent, value); }
            remove { RemoveHandler(ItemInsertedEvent, value); }
        }

        public event RoutedEventHandler ItemRemovedDropHandled
        {
            add { AddHandler(ItemRemovedDropHandledEvent, value); }
            remove { RemoveHandler(ItemRemovedDropHandledEvent, value); }
        }

        public event RoutedEventHandler ItemsReordered
        {
            add { AddHandler(ItemsReorderedEvent, value); }
            remove { RemoveHandler(ItemsReorderedEvent, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// The item being dragged.
        /// </summary>
        public object DragItem { get; private set; }

        /// <summary>
        /// Where the dragged item was in its list; -1 when it comes from another list.
        /// </summary>
        public int DragOriginalItemIndex { get; private set; }

        /// <summary>
        /// Where the dragged item is dropped; -1 when it is dropped out of this list.
        /// </summary>
        public int DragTargetItemIndex { get; private set; }

        /// <summary>
        /// Sets the type of the items that may be dropped into the list.
        /// </summary>
        public void Initialize(Type itemType)
        {
            m_itemType = itemType ?? typeof(object);
        }

        public void Dispose()
        {
            ItemsSource = null;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            m_dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(this) - m_dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            ListBoxItem container = FindContainer(e.OriginalSource as DependencyObject);
            if (container == null)
            {
                return;
            }
            object item = ItemContainerGenerator.ItemFromContainer(container);
            DragItem = item;
            DragOriginalItemIndex = Items.IndexOf(item);
            DragTargetItemIndex = -1;
            var data = new DataObject(DataFormat, item);
            data.SetData(typeof(ReorderableListBox), this);
            DragDropEffects effect = DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
            if (effect == DragDropEffects.Move && DragTargetItemIndex < 0)
            {
                // Dropped into another list: this list lets the item go.
                DragTargetItemIndex = DragOriginalItemIndex;
                RaiseEvent(new RoutedEventArgs(ItemRemovedDropHandledEvent, this));
            }
            DragItemIndexesReset();
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            object item = e.Data.GetData(DataFormat);
            e.Effects = item != null && m_itemType.IsInstanceOfType(item) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            object item = e.Data.GetData(DataFormat);
            var source = e.Data.GetData(typeof(ReorderableListBox)) as ReorderableListBox;
            if (item == null || !m_itemType.IsInstanceOfType(item))
            {
                return;
            }
            ListBoxItem target = FindContainer(e.OriginalSource as DependencyObject);
            int targetIndex = target != null ? ItemContainerGenerator.IndexFromContainer(target) : Items.Count;
            DragItem = item;
            DragTargetItemIndex = targetIndex;
            if (ReferenceEquals(source, this))
            {
                source.DragTargetItemIndex = Math.Min(targetIndex, Items.Count - 1);
                DragTargetItemIndex = source.DragTargetItemIndex;
                RaiseEvent(new RoutedEventArgs(ItemsReorderedEvent, this));
            }
            else
            {
                DragOriginalItemIndex = -1;
                RaiseEvent(new RoutedEventArgs(ItemInsertedEvent, this));
                DragItemIndexesReset();
            }
            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        private void DragItemIndexesReset()
        {
            DragItem = null;
            DragOriginalItemIndex = -1;
            DragTargetItemIndex = -1;
        }

        private ListBoxItem FindContainer(DependencyObject element)
        {
            while (element != null && !(element is ListBoxItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as ListBoxItem;
        }
    }
}
