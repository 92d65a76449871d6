namespace Lantedor.Synergis.Reporting.AutoVu.Converters
{
    using System;
    using System.Globalization;
    using Lantedor.Synergis.Reporting.AutoVu.Enumerations;
    using Lantedor.Synergis.Reporting.AutoVu.Items;
    using Lantedor.Synergis.Windows.Data.Converters;

    /// <summary>
    /// Shows a vehicle speed (a speed metadata of a read, as "50 km/h") with its unit.
    /// </summary>
    public sealed class VehicleSpeedToStringConverter : FieldConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            VehicleSpeed speed = value as VehicleSpeed ?? (value is string text ? VehicleSpeed.ParseVehicleSpeed(text) : null);
            if (speed?.Speed == null)
            {
                return value is string ? value : string.Empty;
            }
            string unit = speed.Unit == VehicleSpeedUnit.Kmh ? "km/h" : speed.Unit == VehicleSpeedUnit.Mph ? "mph" : string.Empty;
            return (speed.Speed.Value.ToString("0.#", culture ?? CultureInfo.CurrentCulture) + " " + unit).Trim();
        }
    }
}
