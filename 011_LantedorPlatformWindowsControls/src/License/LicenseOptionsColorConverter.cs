/*
 * A multi-binding converter that colors a license row from the LicenseOption in the first binding
 * value. Unsupported rows are gray, or red when usage is over a real maximum. Supported rows are
 * red when expired or over their limit, yellow when the limit is reached or expiry is under seven
 * days away, and lime green otherwise.
 */
namespace Lantedor.Platform.Windows.Controls.License
{
	public class LicenseOptionsColorConverter : System.Windows.Data.IMultiValueConverter
	{
		private const int AboutToExpire = 7;

		public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null or non-LicenseOption first value yields null; an empty values array throws on
			// the index.
			if (!(values[0] is LicenseOption licenseOption))
			{
				return null;
			}
			System.Windows.Controls.Label obj = new System.Windows.Controls.Label();
			obj.Style = (System.Windows.Style)obj.FindResource("LabelNormal");
			System.Windows.Media.Brush foreground = obj.Foreground;
			if (!licenseOption.IsSupported)
			{
				// A count-0 row is unsupported: after Update(3, 0) it is red, and before any usage
				// is reported it is gray.
				if (licenseOption.MaximumCount.HasValue && licenseOption.CurrentUsageCount > licenseOption.MaximumCount && licenseOption.MaximumCount != -1)
				{
					return System.Windows.Media.Brushes.Red;
				}
				return System.Windows.Media.Brushes.Gray;
			}
			// This is a lifted nullable comparison, so a row with no ExpirationDate fails both
			// date tests. Expiry is checked before the usage limit, so an expired row is red even
			// when it is under its limit.
			if (licenseOption.ExpirationDate < System.DateTime.UtcNow)
			{
				return System.Windows.Media.Brushes.Red;
			}
			if (licenseOption.LicenseLimitReached || licenseOption.ExpirationDate < System.DateTime.UtcNow.AddDays(7.0))
			{
				return System.Windows.Media.Brushes.Yellow;
			}
			// A null MaximumCount makes this comparison false, so non-numeric supported rows fall
			// through to green.
			if (licenseOption.CurrentUsageCount > licenseOption.MaximumCount && licenseOption.MaximumCount != -1)
			{
				return System.Windows.Media.Brushes.Red;
			}
			return System.Windows.Media.Brushes.LimeGreen;
		}

		public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
