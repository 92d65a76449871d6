/*
 * Provides a combo box whose items are the visible values of an enum type, with item text produced
 * by a replaceable converter. Setting Enumeration, or setting a non-null EnumerationComparer,
 * calls LoadEnumeration, which refills in place the one collection that serves as ItemsSource.
 * Setting EnumerationConverter hands the converter both to ControlBehavior and to the
 * CustomConverterToText instance in the merged resource dictionary, whose Convert forwards to it.
 * The constructor must merge those resources before it assigns the default converter, or that
 * lookup finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using Lantedor.Platform.Common.Core.Converters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Themes;
using Lantedor.Windows.Data.Converters;


namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The enum type combobox behaves like a normal combobox but knows how to build the list of enum values
    /// from its <see cref="Enumeration"/> property and how to display text and images of enum value using the converters
    /// provided in the <see cref="EnumerationConverter"/> and <see cref="ImageConverter"/> properties. 
    /// It is also possible to provide a custom item template by doing it through a style.
    /// </summary>
    public class EnumComboBox : ComboBox
    {
        /// <summary>
        /// Initializes the control
        /// </summary>
        public EnumComboBox()
        {
            // Registers the name of SelectedItem with ControlBehavior as this control's value
            // property.
            ControlBehavior.SetValueProperty(this, SelectedItemProperty.Name);
            // Must run before the converter is assigned below, because
            // OnEnumerationConverterChanged looks up CustomConverterToText in the resources merged
            // here.
            InitializeResources();
            // Binds once to the readonly collection. LoadEnumeration only clears and refills it,
            // so the list updates through collection change notifications.
            ItemsSource = Enumerations;
            // Replaces the null metadata default, which fires OnEnumerationConverterChanged and
            // wires up the text converter.
            EnumerationConverter = new EnumToTextConverter();
        }

        #region Properties

        private readonly ObservableCollection<Enum> m_enumerations = new ObservableCollection<Enum>();

        /// <summary>
        /// Gets the <see cref="Enum"/> list that is displayed in the control.
        /// When the <see cref="Enumeration"/> changes, this list is updated.
        /// </summary>
        public ObservableCollection<Enum> Enumerations
        {
            get { return m_enumerations; }
        }

        /// <summary>
        /// Gets ot sets a value that determines whether an icon must be displayed or not.
        /// </summary>
        public bool DisplayIcon
        {
            get { return (bool)GetValue(DisplayIconProperty); }
            set { SetValue(DisplayIconProperty, value); }
        }

        /// <summary>
        /// Gets or Sets the Enum type used with this control.
        /// </summary>
        public Type Enumeration
        {
            get { return (Type)GetValue(EnumerationProperty); }
            set { SetValue(EnumerationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Enum comparer used with this control.
        /// </summary>
        public IComparer<Enum> EnumerationComparer
        {
            get { return (IComparer<Enum>)GetValue(EnumerationComparerProperty); }
            set { SetValue(EnumerationComparerProperty, value); }
        }
        /// <summary>
        /// Gets or sets the converter used on each enum value to resolve its text()
        /// </summary>
        public IValueConverter EnumerationConverter
        {
            get { return (IValueConverter)GetValue(EnumerationConverterProperty); }
            set { SetValue(EnumerationConverterProperty, value); }
        }
        #endregion


        #region Dependency Properties
        /// <summary>
        /// Identifier for the  <see cref="DisplayIcon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayIconProperty = DependencyProperty.Register("DisplayIcon",
            typeof(bool), typeof(EnumComboBox), new UIPropertyMetadata(false /*default value*/));

        /// <summary>
        /// Identifier for the  <see cref="Enumeration"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnumerationProperty = DependencyProperty.Register("Enumeration",
            typeof(Type), typeof(EnumComboBox), new UIPropertyMetadata(null, OnPropertyEnumerationChanged));

        /// <summary>
        /// Identifier for the <see cref="EnumerationComparer"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnumerationComparerProperty = DependencyProperty.Register("EnumerationComparer",
            typeof(IComparer<Enum>), typeof(EnumComboBox), new PropertyMetadata(null, OnPropertyEnumerationComparerChanged));

        /// <summary>
        /// Identifier for the <see cref="EnumerationConverter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnumerationConverterProperty = DependencyProperty.Register("EnumerationConverter",
            typeof(IValueConverter), typeof(EnumComboBox), new PropertyMetadata(null, OnPropertyEnumerationConverterChanged));

        private static void OnPropertyEnumerationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumComboBox comboBox = d as EnumComboBox;
            if (comboBox != null)
            {
                comboBox.LoadEnumeration();
            }
        }

        private static void OnPropertyEnumerationComparerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumComboBox comboBox = d as EnumComboBox;
            if (comboBox != null)
            {
                comboBox.OnEnumerationComparerChanged();
            }
        }

        private static void OnPropertyEnumerationConverterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumComboBox comboBox = d as EnumComboBox;
            if (comboBox != null)
            {
                comboBox.OnEnumerationConverterChanged();
            }
        }

        private void OnEnumerationComparerChanged()
        {
            // Setting the comparer to null does not reload, so the last sorted order stays until
            // Enumeration changes.
            if (EnumerationComparer != null)
            {
                LoadEnumeration();
            }
        }

        private void OnEnumerationConverterChanged()
        {
            // A null converter is ignored, and the previous one stays active in both places.
            if (EnumerationConverter != null)
            {
                ControlBehavior.SetValueConverterProperty(this, EnumerationConverter);

                // Yields null when the merged dictionary lacks this key or holds another type
                // under it; in that case only ControlBehavior receives the converter.
                var customconverter = Resources["CustomConverterToText"] as CustomConverterToText;
                if (customconverter != null)
                {
                    customconverter.ConverterToUse = EnumerationConverter;
                }
            }
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Rebuilds the item list from Enumeration. It reads the values, sorts them by
        /// EnumerationComparer when one is set, and keeps those whose attribute is absent or marked
        /// visible.
        /// </summary>
        public void LoadEnumeration()
        {
            try
            {
                // Clearing first means a null Enumeration or a failed load leaves the list empty
                // rather than stale.
                m_enumerations.Clear();

                if (Enumeration == null)
                {
                    return;
                }

                // Type.GetEnumValues throws ArgumentException when Enumeration is not an enum
                // type; the catch below then leaves the list empty.
                List<Enum> list = Enumeration.GetEnumValues().Cast<Enum>().ToList();

                // Without a comparer, values keep the order GetEnumValues returns, which follows
                // their underlying values.
                if (EnumerationComparer != null)
                {
                    list.Sort(EnumerationComparer);
                }

                // Adds values one at a time in sorted order, and each Add raises a change
                // notification to the bound list.
                foreach (var enumerationValue in list)
                {
                    EnumerationAttribute attribute = enumerationValue.GetEnumerationAttribute();

                    //Add a value to the combobox if attribute is null or if value's visibility is true in enum's attribute.
                    if (attribute == null || attribute.Visible)
                    {
                        m_enumerations.Add(enumerationValue);
                    }
                }
            }
            catch (ArgumentException){/*Should not happen*/}
        }

        /// <summary>
        /// Applies the application-wide style and merges the control's own resource dictionary,
        /// which supplies the item template and the text converter resource.
        /// </summary>
        private void InitializeResources()
        {
            // Needs Application.Current to be non-null when the control is constructed.
            Style = (Style)Application.Current.Resources["PianoGlassComboBox"];
            // The relative pack URI loads the dictionary from the
            // Lantedor.Platform.Windows.Controls assembly. Merging it into this control's Resources
            // makes its keys reachable through local lookups.
            var rd = Application.LoadComponent(new Uri("/Lantedor.Platform.Windows.Controls;component/ComboBox/EnumComboBoxResources.xaml", UriKind.Relative))
                as ResourceDictionary;
            Resources.MergedDictionaries.Add(rd);
            // Yields null when the key is missing, so items are shown without this template.
            ItemTemplate = Resources["EnumerationTemplate"] as DataTemplate;
        }
        #endregion
    }
}

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Forwards item text conversion to whatever converter EnumComboBox assigns, so one XAML
    /// resource follows the control's EnumerationConverter.
    /// </summary>
    [ValueConversion(typeof(object), typeof(object))]
    internal sealed class CustomConverterToText : OneWayValueConverter
    {
        #region Properties
        /// <summary>
        /// Set by OnEnumerationConverterChanged, and null until the first non-null converter
        /// arrives.
        /// </summary>
        public IValueConverter ConverterToUse { get; set; }
        #endregion

        #region Overrides
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (ConverterToUse != null)
            {
                return ConverterToUse.Convert(value, targetType, parameter, culture);
            }
            // With no converter yet, the raw enum value passes through unchanged.
            return value;
        }
        #endregion
    }
}
