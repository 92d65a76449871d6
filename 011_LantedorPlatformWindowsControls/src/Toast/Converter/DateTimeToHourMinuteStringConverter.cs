/*
 * Turns a bound DateTime into a 24-hour "HH:mm" string in local time, giving an empty string for
 * any other value and refusing conversion back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Toast.Converter
{
	public class DateTimeToHourMinuteStringConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string stringToDisplay = string.Empty;

			if (value is DateTime)
			{
				DateTime localTime = (DateTime)value;

				// ToLocalTime treats Utc and Unspecified kinds as UTC, e.g. 14:05 UTC in a UTC+2
				// zone shows "16:05".
				stringToDisplay = localTime.ToLocalTime().ToString("HH:mm");
			}

			return stringToDisplay;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
