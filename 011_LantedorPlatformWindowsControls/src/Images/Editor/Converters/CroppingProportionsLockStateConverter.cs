/*
 * One-way binding converter that turns the crop proportions lock flag into an icon: the locked
 * rounded image for true, the unlocked one for false.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Lantedor.Sentinel.Resources;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Converters
{
	internal class CroppingProportionsLockStateConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value is unboxed straight to bool, so a null or non-bool input throws instead of
			// choosing an icon.
			return ((bool)value)
				? ImageProvider.GetImageSource(SmallImage.LockedProportionsRounded)
				: ImageProvider.GetImageSource(SmallImage.UnlockedProportionsRounded);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
