namespace Lantedor.Common.Controls.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using Lantedor.Synergis.Common.Enumerations;
    
    using Resources = Lantedor.Sentinel.Resources;
    using Synergis = Lantedor.Synergis.Common.Enumerations;
    
    /// <summary>
    /// Attempts to convert an enum by looking up its enumeration attribute.
    /// </summary>
    /// <remarks>
    /// The converter expects each enum item to have an <see cref="Lantedor.Synergis.Common.Enumerations.EnumerationAttribute"/> attribute that will be analyzed.
    /// </remarks>
    public class EnumToImageConverter : Lantedor.Windows.Data.Converters.OneWayValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-enum value, including null, fails this cast and falls through to the null
            // result at the end.
            Enum enumValue = value as Enum;

            if (enumValue != null)
            {
                // Retreive the enumeration attribute.
                Enum currentVal = (Enum)value;
                // An enum item without the attribute gives null here, and the converter then also
                // returns null, so the binding gets no image.
                Synergis.EnumerationAttribute info = currentVal.GetEnumerationAttribute();

                if (info != null)
                {
                    // The converter parameter selects the size; a parameter that is not a string
                    // is treated like no parameter.
                    string mediumSize = parameter as string;

                    if (mediumSize != null)
                    {
                        // The string switch is exact and case-sensitive: "Large" gives the large
                        // image, while "large" or "Small" fall through to the small image below.
                        switch (mediumSize)
                        {
                            case "Medium":
                                return Resources.ImageProvider.GetImageSource(info.MediumImage);
                            case "Large":
                                return Resources.ImageProvider.GetImageSource(info.LargeImage);
                        }
                    }

                    // Default: use the small image.
                    return Resources.ImageProvider.GetImageSource(info.SmallImage);
                }
            }

            // Reached for non-enum values and for enum items that carry no enumeration attribute.
            return null;
        }
    }
}
