using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Data.Certificates
	{
	///<summary>
	///Helper class to load and manage certificate files containing a complete chain of certificates. 
	///Each chain is a list of certificates (built from statically-declared cert file). 
	///Chains loaded from files are appended to a new chain.
	///</summary>
	public class CertificateContainer
		{
		private static List<CertificateItem> m_cachedCertificateItems = new List<CertificateItem>();
		///<summary>
		///Reads certificate string and build a CertificateItem from it. If a similar certificate
		///has already been loaded, the original CertificateItem is returned instead.
		///</summary>
		public static CertificateItem BuildCertificateItem(string certStr)
			{
			lock (m_cachedCertificateItems)
				{
				var cert = m_cachedCertificateItems.FirstOrDefault(x => x.CertificateString == certStr);
				if (cert == null)
					{
					var x509Cert = new X509Certificate2(Encoding.UTF8.GetBytes(certStr));
					cert = BuildCertificateItem(x509Cert);
					m_cachedCertificateItems.Add(cert);
					}
				return cert;
				}
			}

		///<summary>
		///Builds a CertificateItem from an X509Certificate2.
		///</summary>
		public static CertificateItem BuildCertificateItem(X509Certificate2 cert)
			{
			var certStr = Convert.ToBase64String(cert.RawData);
			var certItem = new CertificateItem(cert.GetNameInfo(X509NameType.SimpleName, true), cert.GetNameInfo(X509NameType.SimpleName, false), cert.NotBefore,
				cert.NotAfter, cert.SerialNumber, certStr, cert.Thumbprint);
			return certItem;
			}

		/// <summary>
		/// Builds a certificate gets its (public) metadata and Keeps in memory only that information, the association prune the actual secret from memory.
		/// </summary>
		/// <returns>In-memory certificate item.</returns>
		public static CertificateItem GetCertificateFromFile(string fileName, string password = null)
			{
			Exception error = null;
			X509Certificate2 cert = null;
			try
				{
				var x509cert = X509Certificate.CreateFromCertFile(fileName);
				cert = new X509Certificate2(x509cert);
				}
			catch (CryptographicException x509Ex)
				{
				if (password == null)
					{
					throw;
					}
				error = x509Ex;
				}
			if (error != null)
				{
				cert = new X509Certificate2(fileName, password);
				}
			var certItem = BuildCertificateItem(cert);
			cert.Reset();
			return certItem;
			}

		///<summary>
		///Loads a list a certificate strings to a list of CertificateItem.
		///Note: the certificate is considered exists when the IssueTo, IssueBy and Serial are the same.
		///</summary>
		public static List<CertificateItem> LoadCertificates(IEnumerable<string> certificateStrings)
			{
			var certificateItems = certificateStrings.Select(BuildCertificateItem).ToList();
			List<CertificateItem> tempCerts = new List<CertificateItem>();
			foreach (var cert in certificateItems)
				{
				if (!tempCerts.Any(x => x.IssuedTo == cert.IssuedTo && x.IssuedBy == cert.IssuedBy && x.SerialNumber == cert.SerialNumber))
					{
					tempCerts.Add(new CertificateItem(cert));
					}
				}
			return tempCerts;
			}

		/// <summary>
		/// Shows System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate([cert]) when the certStr is not null
		/// </summary>
		/// <param name="certificateItem"></param>
		/// <param name="window"> The window used as a parent to the certificate dialog box.</param>
		public static void ShowCertificateDetails(CertificateItem certificateItem, Window window)
			{
			var cert = new X509Certificate2(Encoding.UTF8.GetBytes(certificateItem.CertificateString));

			ShowCertificateDetails(cert, window);
			}

		/// <summary>
		/// Shows System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate([cert]) when the certStr is not null
		/// </summary>
		/// <param name="certificate"> The certificate sed to display the details.</param>
		/// <param name="window"> The window used as a parent to the certificate dialog box.</param>
		public static void ShowCertificateDetails(X509Certificate2 certificate, Window window)
			{
			try
				{
				CertificateDetailsDisplay.Show(certificate, window);
				}
			catch (Exception ex)
				{
				EmoMessageBox.Show(TLanguage.GetString(1307), ex.Message, TLanguage.GetString(19) /* "OK" */, EmoMessageBoxImage.Error, null);
				}
			}
		}
	}
