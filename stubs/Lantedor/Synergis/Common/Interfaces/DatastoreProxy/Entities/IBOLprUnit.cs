// Stand-in for the directory client's entity contract (the framework assembly is not here): a licence plate recognition unit.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOLprUnit : IBOEntity
    {

        /// <summary>The devices (cameras) of the unit.</summary>
        IList<Guid> Devices { get; }

        string FirmwareVersion { get; }

        string Manufacturer { get; }

        string Model { get; }

        string IPAddress { get; }

        TimeZoneInfo TimeZone { get; }

        string Username { get; }

        /// <summary>The kind of unit.</summary>
        Lantedor.Synergis.Common.Enumerations.LprUnitType LprUnitType { get; }
    }
}
