using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// A field of a given type (a custom field, or a field of a report) that the user edits or searches on.
    /// </summary>
    public abstract class TypedFieldItem : DependencyObject, IDisposable
    {
        #region Dependency properties

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(TypedFieldItem), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(TypedFieldItem), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty GroupPriorityProperty =
            DependencyProperty.Register("GroupPriority", typeof(int), typeof(TypedFieldItem), new PropertyMetadata(0));

        public static readonly DependencyProperty IsMandatoryProperty =
            DependencyProperty.Register("IsMandatory", typeof(bool), typeof(TypedFieldItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(TypedFieldItem), new PropertyMetadata(true, OnPropertyIsValidChanged));

        #endregion Dependency properties

        #region Constructors

        protected TypedFieldItem(Guid guidValue, CustomFieldType type)
        {
            GuidValue = guidValue;
            Type = type;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when the value of the field changes.
        /// </summary>
        public event EventHandler<TypedFieldEventArgs> ValueChanged;

        /// <summary>
        /// Occurs when the value of the field becomes valid or invalid.
        /// </summary>
        public event EventHandler<TypedFieldEventArgs> IsValidChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the guid of the field (the custom field's guid; empty for other fields).
        /// </summary>
        public Guid GuidValue { get; private set; }

        /// <summary>
        /// Gets the type of the field's value.
        /// </summary>
        public CustomFieldType Type { get; private set; }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public int GroupPriority
        {
            get { return (int)GetValue(GroupPriorityProperty); }
            set { SetValue(GroupPriorityProperty, value); }
        }

        public bool IsMandatory
        {
            get { return (bool)GetValue(IsMandatoryProperty); }
            set { SetValue(IsMandatoryProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the text that the user typed is a valid value.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that <see cref="ResetToDefaultValue"/> restores.
        /// </summary>
        public object DefaultValue { get; set; }

        /// <summary>
        /// Gets whether the value is picked from a list of values.
        /// </summary>
        public bool HasDefaultValueList { get; protected set; }

        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        public abstract object Value { get; }

        /// <summary>
        /// Gets the value of the field as it is shown.
        /// </summary>
        public virtual string ValueAsText
        {
            get { return Value == null ? null : Value.ToString(); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Binds the field to the workspace it is edited in.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace)
        {
        }

        /// <summary>
        /// Gets whether the value can be saved: valid, and set when the field is mandatory.
        /// </summary>
        public virtual bool IsValueValid()
        {
            return IsValid && (!IsMandatory || Value != null);
        }

        /// <summary>
        /// Restores the default value of the field.
        /// </summary>
        public abstract void ResetToDefaultValue();

        /// <summary>
        /// Sets the values that the field's value is picked from.
        /// </summary>
        public virtual void SetValueList(List<string> values)
        {
            throw new NotSupportedException("The field " + Name + " has no list of values.");
        }

        /// <summary>
        /// Gets the range of values that a search on this field matches.
        /// </summary>
        public abstract ITypedFieldRange ToTypedFieldRange();

        /// <summary>
        /// Raises <see cref="ValueChanged"/>.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, new TypedFieldEventArgs(this));
        }

        /// <summary>
        /// Called by the value properties of the derived classes when they change.
        /// </summary>
        protected static void OnPropertyValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as TypedFieldItem;
            if (item != null)
            {
                item.OnValueChanged();
            }
        }

        private static void OnPropertyIsValidChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as TypedFieldItem;
            if (item != null)
            {
                item.IsValidChanged?.Invoke(item, new TypedFieldEventArgs(item));
            }
        }

        #endregion Methods

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ValueChanged = null;
                IsValidChanged = null;
            }
        }

        #endregion IDisposable
    }
}
