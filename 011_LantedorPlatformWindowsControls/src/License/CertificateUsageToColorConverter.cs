/*
 * Picks a foreground brush for a certificate-usage item in a WPF binding: yellow when current
 * usage has reached the certificate's connection count, lime green when it is below or the count
 * is negative, and the theme's normal label color when the bound value is not a
 * SdkCertificateUsageInfo.
 */
namespace Lantedor.Platform.Windows.Controls.License
{
	public class CertificateUsageToColorConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A throwaway Label styled with the LabelNormal resource is built only to read its
			// Foreground as the fallback brush; FindResource throws if that resource key cannot be
			// found.
			System.Windows.Controls.Label label = new System.Windows.Controls.Label();
			label.Style = (System.Windows.Style)label.FindResource("LabelNormal");
			System.Windows.Media.Brush brush = label.Foreground;
			LicenseCertificatesPresenter.SdkCertificateUsageInfo sdkCertificateUsageInfo = value as LicenseCertificatesPresenter.SdkCertificateUsageInfo;
			if (sdkCertificateUsageInfo != null)
			{
				// A negative connection count takes the else branch and shows green whatever the
				// usage.
				if (sdkCertificateUsageInfo.Certificate.ConnectionCount >= 0)
				{
					// Reaching the count already turns yellow: usage 5 of 5 is yellow, 4 of 5 is
					// green.
					if (sdkCertificateUsageInfo.CurrentUsage >= sdkCertificateUsageInfo.Certificate.ConnectionCount)
					{
						brush = System.Windows.Media.Brushes.Yellow;
					}
					else
					{
						brush = System.Windows.Media.Brushes.LimeGreen;
					}
				}
				else
				{
					brush = System.Windows.Media.Brushes.LimeGreen;
				}
			}
			return brush;
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}
}
