// Stand-in for the licensing contract (the framework assembly is not here): the state of a licence as the licence
// pages show it.
namespace Lantedor.Platform.Interfaces.License
{
    public enum LicenseValidity
    {
        NotFound,
        Invalid,
        ValidationKey,
        Valid
    }
}
