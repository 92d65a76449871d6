/*
 * Base for typed field items that describe a range and can switch between an absolute form and a
 * relative one. IsAbsolute is a dependency property that defaults to false. Whenever its value
 * changes, the static change callback forwards to the virtual OnIsAbsoluteChanged, which
 * subclasses override to react to the switch. The base hook does nothing.
 */
using System;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    public abstract class TypedFieldItemRangeBase : TypedFieldItem
    {
        #region public property IsAbsolute

        // Using a DependencyProperty as the backing store for IsAbsolute.  This enables animation, styling, etc...
        public static readonly DependencyProperty IsAbsoluteProperty =
            DependencyProperty.Register("IsAbsolute", typeof(bool), typeof(TypedFieldItemRangeBase), new UIPropertyMetadata(false, OnPropertyIsAbsoluteChanged));

        /// <summary>
        /// WPF calls the change callback only when the effective value really changes, so assigning
        /// the current value again triggers no hook.
        /// </summary>
        public bool IsAbsolute
        {
            get
            {
                return (bool) GetValue(IsAbsoluteProperty);
            }
            set
            {
                SetValue(IsAbsoluteProperty, value);
            }
        }
        #endregion public property IsAbsolute

        /// <summary>
        /// Passes the field identifier and its CustomFieldType unchanged to TypedFieldItem.
        /// </summary>
        protected TypedFieldItemRangeBase(Guid guidValue, CustomFieldType type) : base(guidValue, type)
        {
        }

        #region Protected methods

        /// <summary>
        /// Is called when IsAbsolute property changes
        /// </summary>
        protected virtual void OnIsAbsoluteChanged()
        {
        }

        #endregion
        #region Private methods
        
        /// <summary>
        /// Is called when the IsAbsolute property value changes
        /// </summary>
        protected static void OnPropertyIsAbsoluteChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so it finds the instance from
            // the sender. A sender of any other type is ignored.
            TypedFieldItemRangeBase typedFieldItemRangeBase = sender as TypedFieldItemRangeBase;

            if (typedFieldItemRangeBase != null)
            {
                typedFieldItemRangeBase.OnIsAbsoluteChanged();
            }
        }

        #endregion 
    }
}
