/*
 * Colours a certificate by its start time: red while it is not yet valid, white once it is or when
 * the value is not a CertificateItem.
 */
using System;
using System.Windows.Media;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Data.Certificates
{
	public sealed class CertificateValidFromColorConverter : OneWayValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var cert = value as CertificateItem;
			if (cert != null)
			{
				var validFrom = cert.StartTime.ToUniversalTime();

				if (validFrom > DateTime.UtcNow)
				{
					return Brushes.Red;
				}
			}
			return Brushes.White;
		}
	}
}
