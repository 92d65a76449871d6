/*
 * Wraps an entity object in a tab item whose header name and icon mirror it. Each assignment to
 * EntityItem runs a change callback that moves the PropertyChanged subscription from the old
 * entity to the new one and copies Name and Icon. Later property changes on the entity repeat that
 * copy. Dispose clears the entity, which detaches the handler.
 */
using System;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Custom tab item for entity items
    /// </summary>
    public class EntityTabItem : ConfigurationTabItem, IDisposable
    {
        #region "Fields"
        /// <summary>
        /// Defaults to null. OnPropertyEntityItemChanged is the change callback, so every
        /// assignment to EntityItem runs the subscription logic.
        /// </summary>
        public static readonly DependencyProperty EntityItemProperty =
            DependencyProperty.Register("EntityItem", typeof(EntityItem), typeof(EntityTabItem),
                                        new PropertyMetadata(null, OnPropertyEntityItemChanged));
        #endregion

        #region "Properties"
        public EntityItem EntityItem
        {
            get { return (EntityItem)GetValue(EntityItemProperty); }
            set { SetValue(EntityItemProperty, value); }
        }
        #endregion

        #region "Constructor"
        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="entityItem">Entity item.</param>
        public EntityTabItem(EntityItem entityItem)
            : this(entityItem, false)
        {

        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EntityTabItem()
            : this(null)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entityItem">Entity item.</param>
        /// <param name="isDefault">Indicates whether this item is the default.</param>
        public EntityTabItem(EntityItem entityItem, bool isDefault)
        {
            // A null argument equals the default, so WPF raises no change callback and ItemName
            // and Icon stay untouched.
            this.EntityItem = entityItem;
            IsDefault = isDefault;
        }
        #endregion

        /// <summary>
        /// IDispose implementation
        /// </summary>
        public void Dispose()
        {
            // Clearing the property fires the change callback, which unsubscribes from the old
            // entity's PropertyChanged so the entity no longer references this tab.
            EntityItem = null;
        }

        #region private members
        private static void OnPropertyEntityItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntityTabItem tabItem = d as EntityTabItem;
            if (tabItem != null)
                tabItem.OnEntityItemChanged(e.OldValue as EntityItem, e.NewValue as EntityItem);
        }

        private void OnEntityItemChanged(EntityItem oldValue, EntityItem newValue)
        {
            if (oldValue != null)
                oldValue.PropertyChanged -= OnEntityItemPropertyChanged;

            if (newValue != null)
                newValue.PropertyChanged += OnEntityItemPropertyChanged;

            // Reads the property rather than newValue, so the property-changed path, which passes
            // nulls, still refreshes from the current entity. When the entity is cleared to null,
            // the previous name and icon are left in place.
            if (EntityItem != null)
            {
                ItemName = EntityItem.Name;
                Icon = EntityItem.Icon;
            }
        }

        private void OnEntityItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            EntityItem args = sender as EntityItem;
            if (args != null)
            {
                // Passing nulls skips both subscription steps and only re-copies Name and Icon,
                // whichever property changed.
                OnEntityItemChanged(null, null);
            }
        }
        #endregion
    }
}
