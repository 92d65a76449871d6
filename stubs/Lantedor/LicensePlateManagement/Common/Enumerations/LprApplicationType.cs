// Stand-in for the LPR server's contracts (not available here): the applications installed on an LPR unit.
namespace Lantedor.LicensePlateManagement.Common.Enumerations
{
    public enum LprApplicationType
    {
        UnitFirmware
    }
}
