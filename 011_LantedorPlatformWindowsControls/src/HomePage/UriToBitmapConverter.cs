using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Lantedor.Windows.Data.Diagnostics;

#pragma warning disable SA1306 // Field names should begin with lower-case letter

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Class UriToBitmapConverter.
    /// </summary>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    /// <parameter name="value">The value produced by the binding source.</parameter>
    /// <parameter name="targetType">The type of the binding target property.</parameter>
    /// <parameter name="parameter">The converter parameter to use.</parameter>
    /// <parameter name="culture">The culture to use in the converter.</parameter>
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    public sealed class UriToBitmapConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage bitmap = new BitmapImage();
            var path = value as string;
            if (path != null && File.Exists(path))
            {
                try
                {
                    using (FileStream reader = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        bitmap.BeginInit();

                        if (parameter != null && int.TryParse(parameter.ToString(), out int decodePixelWidth))
                        {
                            // Downsize the bitmap while decoding
                            bitmap.DecodePixelWidth = decodePixelWidth;
                        }

                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = reader;
                        bitmap.EndInit();
                        bitmap.Freeze();
                    }
                }
                catch (Exception e)
                {
                    ApplicationDiagnostic.Trace("Unable to create image", e);
                }
            }

            return bitmap;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
