// Stand-in for the LPR server's contracts (not available here): what the patroller did with a hit.
namespace Lantedor.LicensePlateManagement.Contracts.Enumerations
{
    public enum HitUserAction
    {
        None,
        Accepted,
        Rejected,
        Enforced,
        NotEnforced
    }
}
