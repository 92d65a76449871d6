// Stand-in for the licensing contract (the framework assembly is not here): the service, handed in by the program
// that shows the licence dialogs, that checks a licence against this system.
namespace Lantedor.Synergis.Common.Interfaces.License
{
    public interface ILicenseService
    {
        LicenseValidationEnum IsLicenseValid(string license);
    }
}
