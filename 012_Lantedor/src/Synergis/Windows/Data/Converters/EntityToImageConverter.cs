using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

using Lantedor.Platform.Common.Core;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that converts a GUID (e.vent entity) to its large icon image
    /// </summary>
    [ValueConversion(typeof(Guid), typeof(Image))]
    public sealed class EntityToImageConverter : WorkspaceConverter
    {
        /// <summary>
        /// Gets or sets whether the converted image should be the large or small version
        /// </summary>
        public bool UseLargeImages { get; set; }

        /// <summary>
        /// Create a new instance of the <see cref="EntityToImageConverter"/>.
        /// </summary>
        public EntityToImageConverter()
        {
            UseLargeImages = false;
        }

        #region Methods

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="typeTarget">The type of the binding target property.</param>
        /// <param name="parameter">Parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            if (Proxy != null && value is Guid)
            {
                return UseLargeImages ? EntityImage.GetLargeImage(Proxy, (Guid)value, true) : EntityImage.GetSmallImage(Proxy, (Guid)value, true);
            }

            return null;
        }

        #endregion
    }
}
