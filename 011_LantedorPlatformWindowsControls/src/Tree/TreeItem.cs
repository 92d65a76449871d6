/*
 * An observable tree node carrying a value and a three-state check mark that stays consistent in
 * both directions. Setting IsChecked to true or false pushes it down to every descendant. Each
 * change also reports upward, and the parent recomputes its own state from its children: true if
 * all are true, false if none is true or null, and null otherwise. Children are meant to be
 * created through AddChild, which is the only place the parent link is set. The first use of a
 * given TreeItem<T> merges the tree item templates into the application's resources.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Tree
{
    public class TreeItem<T>  : Lantedor.ComponentModel.NotifyPropertyObject
    {
        /// <summary>
        /// Null means indeterminate: some but not all children are checked.
        /// </summary>
        private bool? _isChecked;
        private T _value;
        private ObservableCollection<TreeItem<T>> _children;
        /// <summary>
        /// Set only by AddChild; a root node keeps it null, so upward propagation stops there.
        /// </summary>
        private TreeItem<T> m_parent;

        /// <summary>
        /// Runs once per closed generic type, so each distinct T adds the templates dictionary once
        /// more. Application.Current must already exist when the type is first used.
        /// </summary>
        static TreeItem()
        {
            Uri treeItemTemplatesUri = ResourceUriHelper.BuildUri(System.Reflection.Assembly.GetExecutingAssembly(),
                "Tree\\TreeItemTemplates.xaml");
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = treeItemTemplatesUri });
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    bool? previous = _isChecked;
                    SetValue(ref _isChecked, value);
                    OnIsCheckedChanged(previous, value);
                }
            }
        }

        /// <summary>
        /// Cleared while a node recomputes its state from its children, so the recomputed value is
        /// reported upward only and not pushed back down to the children it was computed from.
        /// </summary>
        private bool _shouldPropagate = true;

        /// <summary>
        /// Example: children A and B are both true and A becomes false. Because value is not true,
        /// the parent checks whether any child is still true or null; B is, so the parent becomes
        /// null. If B then becomes false too, no child qualifies and the parent becomes false.
        /// </summary>
        private void OnChildIsCheckedChanged(bool? previous, bool? value)
        {
            if (value != true)
            {
                _shouldPropagate = false;
                // With no Children collection, the comparison is not true, so the result is false.
                IsChecked = Children?.Any(c => c.IsChecked != false) == true ? null : (bool?)false;
                _shouldPropagate = true;
            }
            else
            {
                _shouldPropagate = false;
                // Any child that is false or null makes the parent null rather than false.
                IsChecked = Children?.All(c => c.IsChecked == true) == true ? true : (bool?)null;
                _shouldPropagate = true;
            }
        }

        /// <summary>
        /// Downward propagation goes through each child's IsChecked setter, so it recurses through
        /// the whole subtree. Each child also reports back to this node. While this node loops over
        /// its children, it can briefly become null, because not all of them are true yet. When the
        /// last child is set, the recompute brings it back to the pushed value.
        /// </summary>
        protected virtual void OnIsCheckedChanged(bool? previous, bool? value)
        {
            if (!_shouldPropagate)
            {
                // During a recompute, the change still moves on to the grandparent, so the chain
                // of ancestors is updated one level at a time.
                m_parent?.OnChildIsCheckedChanged(previous, value);
                return;
            }
            
            // A null value has nothing to push down, so the children keep their mixed states.
            if (Children != null && value.HasValue)
            {
                foreach (TreeItem<T> child in Children)
                {
                    child.IsChecked = value;
                }
            }

            m_parent?.OnChildIsCheckedChanged(previous, value);
        }

        public TreeItem(T value)
        {
            Value = value;
            // The backing field starts as null, so this assignment always runs the setter. At this
            // point there are no children and no parent, so nothing propagates.
            IsChecked = false;
        }

        public T Value
        {
            get { return _value; }
            set { SetValue(ref _value, value); }
        }

        public TreeItem<T> AddChild(T child)
        {
            if (Children == null)
            {
                Children = new ObservableCollection<TreeItem<T>>();
            }
            // The parent link is set in the initializer, after the constructor has already set
            // IsChecked to false. The new child therefore starts unchecked, and the parent's own
            // state is not recomputed when a child is added.
            TreeItem<T> childItem = new TreeItem<T>(child){m_parent = this};
            Children.Add(childItem);
            return childItem;
        }

        public ObservableCollection<TreeItem<T>> Children
        {
            get { return _children; }
            set { SetValue(ref _children, value); }
        }
    }
}
