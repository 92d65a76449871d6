// Stand-in for the directory client's entity contract (the framework assembly is not here): an access control unit.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAccessControlUnit : IBOEntity
    {

        string Model { get; }

        string Manufacturer { get; }

        string FirmwareVersion { get; }

        /// <summary>
        /// The kind of the unit.
        /// </summary>
        Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType AccessControlUnitType { get; }
    }
}
