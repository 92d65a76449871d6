/*
 * A WPF DependencyObject that wraps one enum value with a display name, a small image and a sort
 * priority, and holds child items for a checkable tree. BuildEnumerationItem makes an item from
 * the value's EnumerationAttribute, AddChild fills the children, and UpdateCheckState derives this
 * item's selected and partial-check state from its children. Every change to IsSelected is
 * reported through IsSelectedChanged by the dependency property callback.
 */
namespace Lantedor.Synergis.Windows.Data.Enums
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;

    using Lantedor.Sentinel.Common.Enumerations;
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Sentinel.Resources;

    public class EnumerationItem : DependencyObject
    {
        #region Constructors

        /// <summary>
        /// Defaults to image 0 and priority -1, so with ascending Priority sorting these items sort
        /// ahead of items that have a non-negative priority.
        /// </summary>
        public EnumerationItem(string name, Enum value)
            : this(name, value, 0, -1)
        {
        }

        public EnumerationItem(string name, Enum value, Images.SmallImage smallImage, int priority)
        {
            Name = name;
            Value = value;
            Image = smallImage;
            Priority = priority;

            // Every constructor must call Initialize. It creates m_children and Items, and without
            // them AddChild and UpdateCheckState would hit a null reference.
            Initialize();
        }

        public EnumerationItem(string name, Enum value, Enum parentType, Images.SmallImage smallImage, int priority)
        {
            Name = name;
            Value = value;
            Priority = priority;
            Image = smallImage;
            ParentType = parentType;

            Initialize();
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Raised from the IsSelected property-changed callback. WPF calls that callback only when
        /// the value actually changes.
        /// </summary>
        public event EventHandler IsSelectedChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// A view over the children, sorted by Priority and then Name, as set up in Initialize.
        /// </summary>
        public ListCollectionView Items { get; private set; }

        public Images.SmallImage Image { get; private set; }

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

        public string Name { get; private set; }

        public Enum ParentType { get; private set; }

        public int Priority { get; private set; }

        public Enum Value { get; private set; }

        #endregion Properties

        #region Methods

        private static void OnPropertyIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumerationItem enumerationItem = d as EnumerationItem;
            if (enumerationItem != null)
            {
                // The callback is static, so it forwards to the instance that owns the changed
                // property.
                enumerationItem.OnIsSelectedChanged();
            }
        }

        private void OnIsSelectedChanged()
        {
            if (IsSelectedChanged != null)
            {
                IsSelectedChanged(this, EventArgs.Empty);
            }
        }

        public void AddChild(EnumerationItem child)
        {
            m_children.Add(child);
        }

        public static EnumerationItem BuildEnumerationItem(Enum value)
        {
            EnumerationAttribute attr = value.GetEnumerationAttribute();

            // Returns null when the value has no attribute or is marked not visible. Callers must
            // skip null results.
            if (attr == null || !attr.Visible)
                return null;

            // The display name is the localized string for the attribute's resource id.
            return new EnumerationItem(TLanguage.GetString(attr.ResourceId), value, attr.SmallImage, attr.Priority);
        }

        /// <summary>
        /// This works in two passes. The outer call sets IsSelected to true only when all children
        /// are selected. It then calls itself with m_internalCheck set, and that inner call only
        /// sets IsPartialChecked. Example: with 2 of 3 children selected, IsSelected becomes false
        /// and IsPartialChecked becomes true. With 3 of 3, IsSelected is true and partial is false.
        /// With no children, 0 == 0, so IsSelected becomes true.
        /// </summary>
        public virtual void UpdateCheckState()
        {
            int count = 0;

            foreach (EnumerationItem item in Items)
            {
                if (item.IsSelected)
                {
                    count++;
                }
            }

            // We set ourself the state base on the children
            if (!m_internalCheck)
            {
                // The flag routes the recursive call into the else branch, so the recursion ends
                // after one level.
                m_internalCheck = true;
                IsSelected = count == Items.Count;
                UpdateCheckState();
                m_internalCheck = false;
            }
            else
            {
                IsPartialChecked = count > 0 && count < Items.Count;
            }
        }

        private void Initialize()
        {
            m_children = new ObservableCollection<EnumerationItem>();
            Items = new ListCollectionView(m_children);

            // Sort keys are given by property name and resolved by reflection on each child.
            Items.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
            Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        #endregion Methods

        #region Fields

        public static readonly DependencyProperty IsPartialCheckedProperty =
            DependencyProperty.Register("IsPartialChecked",
                typeof(bool), typeof(EnumerationItem),
                new PropertyMetadata(false));

        /// <summary>
        /// This field is private, but it is registered with a change callback, so every set of
        /// IsSelected raises IsSelectedChanged.
        /// </summary>
        private static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected",
                typeof(bool), typeof(EnumerationItem),
                new PropertyMetadata(false, OnPropertyIsSelectedChanged));

        private ObservableCollection<EnumerationItem> m_children;

        /// <summary>
        /// True only while UpdateCheckState runs its inner pass.
        /// </summary>
        protected bool m_internalCheck;

        #endregion Fields
    }
}
