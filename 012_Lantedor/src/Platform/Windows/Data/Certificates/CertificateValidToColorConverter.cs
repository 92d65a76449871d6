/*
 * Colours a certificate by expiry: red once expired, yellow within seven days of it, white
 * otherwise or when the value is not a CertificateItem.
 */
using System;
using System.Windows.Media;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Data.Certificates
{
	public sealed class CertificateValidToColorConverter : OneWayValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var cert = value as CertificateItem;
			if (cert != null)
			{
				var validTo = cert.ExpirationTime.ToUniversalTime();

				if (validTo < DateTime.UtcNow)
				{
					// Invalid
					return Brushes.Red;
				}

				// Only future expiry reaches this test; three days left gives yellow, eight days
				// gives white.
				if ((validTo - DateTime.UtcNow) < TimeSpan.FromDays(7))
				{
					// Expiring
					return Brushes.Yellow;
				}
			}
			return Brushes.White;
		}
	}
}
