// Stand-in for the framework's enumeration (the framework assembly is not here): why a plug-in's SDK certificate was
// refused (the resource of the message that tells it).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum SdkCertificateRegistrationError
    {
        [Enumeration(0)]
        Ok = 0,
        [Enumeration(7411)]
        NoCertificate,
        [Enumeration(7412)]
        InvalidCertificate,
        [Enumeration(7413)]
        CertificateNotLicensed,
        [Enumeration(7414)]
        MaximumConnectionsReached
    }
}
