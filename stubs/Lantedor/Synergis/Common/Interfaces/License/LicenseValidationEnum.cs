// Stand-in for the licensing contract (the framework assembly is not here): what a licence check found.
namespace Lantedor.Synergis.Common.Interfaces.License
{
    public enum LicenseValidationEnum
    {
        Valid,
        NotValid,
        ChallengeNotValid
    }
}
