using System;
using System.Runtime.Serialization;

namespace Lantedor.Synergis.Windows.Controls.LantedorLicense
{
    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.LicenseServices.SecurityCenter.Exceptions).
    /// </summary>
    [Serializable]
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException()
        {
        }

        protected InvalidPasswordException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.LicenseServices.SecurityCenter.Exceptions).
    /// </summary>
    [Serializable]
    public class InvalidArgumentException : Exception
    {
        public InvalidArgumentException()
        {
        }

        protected InvalidArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.LicenseServices.SecurityCenter.Exceptions).
    /// </summary>
    [Serializable]
    public class NotConnectedException : Exception
    {
        public NotConnectedException()
        {
        }

        protected NotConnectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.LicenseServices.SecurityCenter.Exceptions).
    /// </summary>
    [Serializable]
    public class InsuffisentPrivilegesException : Exception
    {
        public InsuffisentPrivilegesException()
        {
        }

        protected InsuffisentPrivilegesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.LicenseServices.SecurityCenter.Exceptions).
    /// </summary>
    [Serializable]
    public class InvalidValidationKeyException : Exception
    {
        public InvalidValidationKeyException()
        {
        }

        protected InvalidValidationKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.LicenseServices.SecurityCenter.Exceptions).
    /// </summary>
    [Serializable]
    public class InvalidSystemIdException : Exception
    {
        public InvalidSystemIdException()
        {
        }

        protected InvalidSystemIdException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Fault that ISecurityCenterLicenseService.GetLicense reports (data contract namespace Lantedor.Wcf.Exceptions).
    /// </summary>
    [Serializable]
    public class WcfException : Exception
    {
        public WcfException()
        {
        }

        protected WcfException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
