/*
 * Multi-binding converter that decides from three flags (can navigate, folder changed, path
 * defined) whether creating a path is allowed.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser.IO
{
	public sealed class CanCreatePathConverter : IMultiValueConverter
	{
		/// <summary>
		/// Returns null unless given exactly three bools. For example, (false,x,x) gives false,
		/// (true,false,x) gives true, (true,true,false) gives true and (true,true,true) gives
		/// false.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length != 3 || !(values[0] is bool) || !(values[1] is bool) || !(values[2] is bool))
				return null;

			var canNavigate = (bool)values[0];
			if (!canNavigate)
				return false;

			bool? hasFolderChanged = (bool?)values[1];
			if (!hasFolderChanged.Value)
				return true;

			bool isDefined = (bool)values[2];
			if (!isDefined)
				return true;

			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
