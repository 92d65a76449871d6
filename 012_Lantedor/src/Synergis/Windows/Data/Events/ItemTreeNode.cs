/*
 * A WPF DependencyObject node for a checkable tree. It holds Text, Icon, Priority, expansion,
 * selection and partial-check state, plus a children collection exposed raw as TreeNodeItems and
 * as a view sorted by Priority then Text as Items. Selecting a node pushes the value down to every
 * child. UpdateCheckState pulls state up from the children. The shared m_internalCheck flag keeps
 * these two directions from triggering each other. HasChildren follows the collection through its
 * CollectionChanged event.
 */
namespace Lantedor.Synergis.Windows.Data.Events
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using Lantedor.Windows.Controls;

    public class ItemTreeNode : DependencyObject
    {
        #region Constructors

        public ItemTreeNode()
        {
            // The view wraps m_items, so it reflects items added through Add and Remove.
            m_itemsView = new ListCollectionView(m_items);
            m_itemsView.SortDescriptions.Add(new SortDescription(PriorityProperty.Name, ListSortDirection.Ascending));
            m_itemsView.SortDescriptions.Add(new SortDescription(TextProperty.Name, ListSortDirection.Ascending));

            // Keeps HasChildren in step with the child count after every change.
            m_items.CollectionChanged += OnItemsCollectionChanged;
        }

        public ItemTreeNode(ItemTreeNode parent)
            : this()
        {
            Parent = parent;
        }

        ~ItemTreeNode()
        {
            // The finalizer detaches the handler from this node's own collection.
            m_items.CollectionChanged -= OnItemsCollectionChanged;
        }

        #endregion Constructors

        #region Properties

        public bool HasChildren
        {
            get { return (bool)GetValue(HasChildrenProperty); }
            private set { SetValue(HasChildrenProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
            // Icon is a read-only dependency property, but this CLR setter is public because it
            // goes through the private key.
            set { SetValue(IconPropertyKey, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public bool IsPartialChecked
        {
            get { return (bool)GetValue(IsPartialCheckedProperty); }
            set { SetValue(IsPartialCheckedProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public ListCollectionView Items
        {
            get { return m_itemsView; }
        }

        /// <summary>
        /// Counts the ancestors by following Parent links. A root is 0 and its child is 1.
        /// </summary>
        public int Level
        {
            get
            {
                int level = 0;
                ItemTreeNode parent = Parent;

                while (parent != null)
                {
                    level++;
                    parent = parent.Parent;
                }

                return level;
            }
        }

        /// <summary>
        /// A plain property, not a dependency property. Add does not set it, so the parent must be
        /// passed to the constructor or assigned separately.
        /// </summary>
        public ItemTreeNode Parent { get; set; }

        public int Priority
        {
            get { return (int)GetValue(PriorityProperty); }
            set { SetValue(PriorityProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextPropertyKey.DependencyProperty); }
            set { SetValue(TextPropertyKey, value); }
        }

        public SortableObservableCollection<ItemTreeNode> TreeNodeItems
        {
            get { return m_items; }
        }

        #endregion Properties

        #region Methods

        private static void OnPropertyIsSelectedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ItemTreeNode item = sender as ItemTreeNode;
            if (item != null)
            {
                item.OnIsSelectedChanged();
            }
        }

        /// <summary>
        /// Example: selecting a group sets every child to true. Each EventTreeNode child then calls
        /// this group's UpdateCheckState. Because m_internalCheck is true at that point, that call
        /// only updates IsPartialChecked.
        /// </summary>
        protected virtual void OnIsSelectedChanged()
        {
            // IF we set the IsSelected programmatically,
            // then prevent us from doing it recursively, setting
            // the children to the same value
            if (!m_internalCheck)
            {
                m_internalCheck = true;

                foreach (ItemTreeNode item in Items)
                {
                    item.IsSelected = IsSelected;
                }

                m_internalCheck = false;
            }
        }

        #pragma warning disable
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Runs for every add, remove or reset of m_items.
            HasChildren = TreeNodeItems.Count > 0;
        }
        #pragma warning restore

        public void Add(ItemTreeNode child)
        {
            // Adds the child to the raw collection only, and the sorted view picks it up.
            m_items.Add(child);
        }

        public void Remove(ItemTreeNode child)
        {
            m_items.Remove(child);
        }

        public override string ToString()
        {
            Type type = GetType();

            // Example output for a group named Doors with 4 children is "ItemTreeNode : Doors
            // (Count=4)", using the runtime type name.
            return string.Format("{0} : {1} (Count={2})", type.Name, Text, m_items.Count);
        }

        /// <summary>
        /// Unlike EnumerationItem, this version selects the node when at least one child is
        /// selected. Example: 1 of 3 selected gives IsSelected true and IsPartialChecked true. 3 of
        /// 3 gives selected with partial false. 0 gives both false.
        /// </summary>
        public virtual void UpdateCheckState()
        {
            int count = 0;

            foreach (ItemTreeNode item in Items)
            {
                if (item.IsSelected)
                {
                    count++;
                }
            }

            // We set ourself the state base on the children
            if (!m_internalCheck)
            {
                // With the flag set, the IsSelected change below does not push down to the
                // children, and the recursive call takes the partial-check branch.
                m_internalCheck = true;
                IsSelected = count > 0;
                UpdateCheckState();
                m_internalCheck = false;
            }
            else
            {
                IsPartialChecked = count > 0 && count < m_items.Count;
            }
        }

        #endregion Methods

        #region Fields

        public static readonly DependencyProperty HasChildrenProperty =
            DependencyProperty.Register("HasChildren",
                typeof(bool), typeof(ItemTreeNode),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded",
                typeof(bool), typeof(ItemTreeNode),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsPartialCheckedProperty =
            DependencyProperty.Register("IsPartialChecked",
                typeof(bool), typeof(ItemTreeNode),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected",
                typeof(bool), typeof(ItemTreeNode),
                new PropertyMetadata(false, OnPropertyIsSelectedChanged));

        /// <summary>
        /// The default int.MaxValue sorts nodes without a priority after nodes that have one.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty =
                  DependencyProperty.Register("Priority",
                      typeof(int), typeof(ItemTreeNode),
                      new PropertyMetadata(int.MaxValue));

        private static readonly DependencyPropertyKey IconPropertyKey =
            DependencyProperty.RegisterReadOnly("Icon",
                typeof(ImageSource), typeof(ItemTreeNode), new PropertyMetadata((PropertyChangedCallback)null));

        private static readonly DependencyPropertyKey TextPropertyKey =
            DependencyProperty.RegisterReadOnly("Text",
                typeof(string), typeof(ItemTreeNode),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Exposed so that sort descriptions can name the Text property even though its key is
        /// private.
        /// </summary>
        public static readonly DependencyProperty TextProperty = TextPropertyKey.DependencyProperty;

        /// <summary>
        /// Protected so that subclasses can fill the children directly. Its CollectionChanged event
        /// still updates HasChildren.
        /// </summary>
        protected readonly SortableObservableCollection<ItemTreeNode> m_items = new SortableObservableCollection<ItemTreeNode>();

        private readonly ListCollectionView m_itemsView;

        /// <summary>
        /// Set only while this node pushes its selection down or recomputes its own state from its
        /// children.
        /// </summary>
        protected bool m_internalCheck;

        #endregion Fields
    }
}
