// Stand-in for the framework's enumerations (the framework assembly is not here): the subscription plan of a licence.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum LicensePlan
    {
        None
    }
}
