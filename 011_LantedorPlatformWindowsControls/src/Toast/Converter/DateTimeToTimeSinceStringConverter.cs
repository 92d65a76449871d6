using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Toast.Converter
{
	public class DateTimeToTimeSinceStringConverter : IValueConverter
	{
		const int SecondInAMinute = 60;
		const int SecondInAnHour = 3600;
		const int SecondInADay = 86400;

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string stringToDisplay = string.Empty;

			if (value is DateTime)
			{
				DateTime localTime = (DateTime)value;

				int secondsSinceTime = GetSecondsSinceDateTime(localTime);

				if (secondsSinceTime < SecondInAMinute)
				{
					stringToDisplay = "Less than a minute ago";
				}
				else if (secondsSinceTime >= SecondInAMinute && secondsSinceTime < SecondInAnHour)
				{
					stringToDisplay = (secondsSinceTime / SecondInAMinute).ToString() + " min ago";
				}
				else if (secondsSinceTime >= SecondInAnHour && secondsSinceTime < SecondInADay)
				{
					stringToDisplay = (secondsSinceTime / SecondInAnHour).ToString() + " hour ago";
				}
				else
				{
					stringToDisplay += (secondsSinceTime / SecondInADay).ToString() + " day ago";
				}
			}

			return stringToDisplay;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		#endregion

		/// <summary>
		/// Return the number of seconds elapsed between the passed DateTime and the current UTC time
		/// </summary>
		private int GetSecondsSinceDateTime(DateTime date)
		{
			int seconds = (int)(DateTime.UtcNow - date).TotalSeconds;

			// If the user is using a different time than the server, we might have negative value.
			// Prevent this to show bad value to the user
			if (seconds < 0)
			{
				seconds = 0;
			}
			return seconds;
		}
	}
}
