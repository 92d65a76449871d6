using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Data.Certificates
	{
	/// <summary>
	/// Use to display the details of a certificate.
	/// </summary>
	public static class CertificateDetailsDisplay
		{
		#region Fields

		private static bool m_displayingCertificateDetails;

		#endregion

		/// <summary>
		/// Shows System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate([cert]) when the certStr is not null
		/// </summary>
		/// <param name="certificate"> The certificate.</param>
		/// <param name="parentWindow"> The window used as a parent to the certificate dialog box.</param>
		public static void Show(X509Certificate2 certificate, Window parentWindow)
			{
			if (m_displayingCertificateDetails)
				{
				return;
				}

			m_displayingCertificateDetails = true;
			try
				{
				X509Certificate2UI.DisplayCertificate(certificate, parentWindow.GetHandle());
				}
			finally
				{
				m_displayingCertificateDetails = false;
				}
			}
		}
	}
