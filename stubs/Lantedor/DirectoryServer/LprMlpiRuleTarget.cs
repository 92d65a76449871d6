// Stand-in for the directory server's client entities (the directory server is not rebuilt here): answers an MLPI rule
// (IBOLprMlpiRule) from its entity of the in-process directory:
//   <entity type="LprMlpiRule" guid="..." name="Lot P1" masterRole="guid of its lot manager">
//     <location id="guid" tokens="Zone A,Row 1"/>
//     <inventory id="1" start="..." end="..." status="Completed" partial="false" externalSystem="guid"/>
//   </entity>
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.DirectoryServer
{
    public sealed class LprMlpiRuleTarget : DirectoryEntityTarget
    {
        public LprMlpiRuleTarget(DirectoryClient client, DirectoryEntity entity)
            : base(client, entity)
        {
        }

        /// <summary>
        /// The lot manager role that owns the rule (its masterRole attribute).
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.EntityOwners Owners
        {
            get
            {
                var owners = new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.EntityOwners { MasterRole = LprData.GetGuid(Entity.Element, "masterRole") };
                if (owners.MasterRole != Guid.Empty)
                {
                    owners.Add(owners.MasterRole, default(Lantedor.Synergis.Common.Enumerations.ExternalSystemType));
                }
                return owners;
            }
        }

        public MlpiLocationCollection Locations
        {
            get
            {
                var locations = new MlpiLocationCollection();
                locations.AddRange(Entity.Element.Elements("location").Select(l => new MlpiLocation((Guid)l.Attribute("id"), ((string)l.Attribute("tokens") ?? string.Empty).Split(','))));
                return locations;
            }
        }

        public MlpiInventoryCollection Inventories
        {
            get
            {
                var inventories = new MlpiInventoryCollection();
                foreach (XElement inventory in Entity.Element.Elements("inventory"))
                {
                    inventories.Add(new MlpiInventory
                    {
                        Id = (short)(int)inventory.Attribute("id"),
                        StartDate = LprData.GetTime(inventory, "start"),
                        EndDate = LprData.GetTime(inventory, "end"),
                        InventoryStatus = (InventoryStatus)Enum.Parse(typeof(InventoryStatus), (string)inventory.Attribute("status") ?? "Completed", true),
                        IsPartial = LprData.GetBool(inventory, "partial"),
                        ExternalSystemId = LprData.GetGuid(inventory, "externalSystem")
                    });
                }
                return inventories;
            }
        }
    }
}
