namespace Lantedor.Synergis.Reporting.AutoVu.Converters
{
    using System;
    using System.Globalization;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Windows.Data.Converters;

    /// <summary>
    /// Shows how long a vehicle has been parked (a number of seconds) as days, hours and minutes.
    /// </summary>
    public sealed class MlpiElapsedTimeConverter : FieldConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int seconds ? TLanguage.FormatTimeSpan(TimeSpan.FromSeconds(seconds), true, true, true, false) : string.Empty;
        }
    }
}
