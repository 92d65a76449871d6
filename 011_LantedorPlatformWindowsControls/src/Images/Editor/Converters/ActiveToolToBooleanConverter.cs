/*
 * WPF binding converter that returns true only when the bound value is an ITool whose GetId equals
 * the Guid passed as the string parameter; it works one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Lantedor.Platform.Windows.Controls.Images.Editor.Tools;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Converters
{
	public class ActiveToolToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Guid toolId;
			var toolType = value as ITool;
			string toolIdStr = parameter as string;

			// Yields false when the value is not a tool, the parameter is missing, or the Guid
			// does not parse.
			return toolType != null &&
					toolIdStr != null &&
					Guid.TryParse(toolIdStr, out toolId) &&
					toolType.GetId() == toolId;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
