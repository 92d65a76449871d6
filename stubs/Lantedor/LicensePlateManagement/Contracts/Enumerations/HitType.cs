// Stand-in for the LPR server's contracts (not available here): the kinds of hit, members as the code names them.
namespace Lantedor.LicensePlateManagement.Contracts.Enumerations
{
    public enum HitType
    {
        Hotlist,
        Overtime,
        Permit,
        SharedPermit,
        Holdlist,
        Zoning,
        List
    }
}
