using System;

namespace Lantedor.Platform.Windows.Data.Certificates
	{
	///<summary>
	///Class that stores information about a certificate of a certificate chain.
	///This class is the data context class that is binded to WPF UI.
	///</summary>
	public class CertificateItem : IComparable
		{
		///<summary>
		///Creates a new CertificateItem object.
		///</summary>
		///<param name="issuedBy">Emitter of the certificate.</param>
		///<param name="issuedTo">Destination of the certificate.</param>
		///<param name="startTime">Date and time when the certificate is active. </param>
		///<param name="expirationTime">Date and time when the certificate ends (is invalid).</param>
		///<param name="serialNumber">Certificate serial number</param>
		///<param name="certificateString">String representation of the certificate</param>
		///<param name="thumbprint">Thumbprint (SHA1) of the certificate.</param>
		public CertificateItem(string issuedBy, string issuedTo, DateTime startTime, DateTime expirationTime, string serialNumber, string certificateString,
			string thumbprint)
			{
			IssuedBy = issuedBy;
			IssuedTo = issuedTo;
			StartTime = startTime;
			ExpirationTime = expirationTime;
			SerialNumber = serialNumber;
			CertificateString = certificateString;
			Thumbprint = thumbprint;
			}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="certItem">Existing certificate.</param>
		public CertificateItem(CertificateItem certItem)
			: this(certItem.IssuedBy, certItem.IssuedTo, certItem.StartTime, certItem.ExpirationTime, certItem.SerialNumber, certItem.CertificateString,
				certItem.Thumbprint)
			{
			}

		///<summary>
		///String representation of the certificate
		///</summary>
		public string CertificateString { get; private set; }

		///<summary>
		///Date and time when the certificate ends (is invalid).
		///</summary>
		public DateTime ExpirationTime { get; private set; }

		///<summary>
		///Emitter of the certificate.
		///</summary>
		public string IssuedBy { get; private set; }

		///<summary>
		///Destination of the certificate.
		///</summary>
		public string IssuedTo { get; private set; }

		///<summary>
		///Certificate serial number
		///</summary>
		public string SerialNumber { get; private set; }

		///<summary>
		///Date and time when the certificate is active.
		///</summary>
		public DateTime StartTime { get; private set; }

		///<summary>
		///Thumbprint (SHA1) of the certificate.
		///</summary>
		public string Thumbprint { get; private set; }

		#region IComparable Members

		public int CompareTo(object obj)
			{
			var other = obj as CertificateItem;
			if (other == null)
				{
				//we are bigger than null thus return 1 here
				return 1;
				}
			return ExpirationTime.CompareTo(other.ExpirationTime);
			}
		#endregion
		}
	}
