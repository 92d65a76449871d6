using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that Converts a boolean true/false to a Color brush object
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(bool), typeof(Brush))]
    public class BooleanToColorBrushConverter : OneWayValueConverter
    {
        #region Properties
        /// <summary>
        /// Gets or sets the False color.
        /// </summary>
        /// <value>The False color.</value>
        public Color FalseColor { get; set; }

        /// <summary>
        /// Gets or sets the True color.
        /// </summary>
        /// <value>The True color.</value>
        public Color TrueColor { get; set; }

        #endregion properties

        #region Methods

        /// <summary>
        /// Converts a boolean true/false to a Color brush object
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="typeTarget">The type target.</param>
        /// <param name="objParam">The obj param.</param>
        /// <param name="objCulture">The obj culture.</param>
        /// <returns></returns>
        public override object Convert(object value, Type typeTarget, object objParam, CultureInfo objCulture)
        {
            Brush resultBrush = Brushes.Black;

            if (value is bool)
            {
                var boolValue = (bool)value;

                Color color = boolValue ? TrueColor : FalseColor;
                resultBrush = new SolidColorBrush(color);
            }

            return resultBrush;
        }

        #endregion
    }
}
