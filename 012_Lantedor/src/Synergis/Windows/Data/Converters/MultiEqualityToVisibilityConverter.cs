/*
 * Shows or hides an element depending on whether all values of a multi-binding equal the first one
 * under Equals; Inverted swaps the two outcomes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter that determines the visibility of the bound target according to the equality of multiple source values.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude = true, ApplyToMembers = true )]
    public sealed class MultiEqualityToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Inverts the resulting Visibility.
        /// </summary>
        public bool Inverted { get; set; }

        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            // This default is returned only when values is null.
            Visibility result = !Inverted ? Visibility.Visible : Visibility.Collapsed;
            if ( values != null )
            {
                // Each element must be non-null and equal to values[0]. An empty array counts as
                // equal because TrueForAll on an empty list is true, and a null first value makes
                // the set unequal.
                bool equality = values.AsEnumerable().ToList().TrueForAll( x => x != null && x.Equals( values[0] ) );
                // This is equality XOR Inverted: {3, 3} gives Visible and {3, 4} gives Collapsed,
                // and Inverted reverses both.
                if ( ( equality && !Inverted ) || ( !equality && Inverted ) )
                {
                    result = Visibility.Visible;
                }
                else
                {
                    result = Visibility.Collapsed;
                }
            }
            return result;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new System.Exception( "The method or operation is not implemented." );
        }
    }
}
