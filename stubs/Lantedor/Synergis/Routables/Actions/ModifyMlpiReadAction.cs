// Stand-in for the SDK's actions (the framework assembly is not here): changes or deletes a read of a parking facility's
// inventory, through the facility's lot manager.
using System;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class ModifyMlpiReadAction : RoutableAction
    {
        public ModifyMlpiReadAction()
            : base(ActionType.ModifyMlpiRead)
        {
        }

        public Guid ReadId { get; set; }

        public string PlateNumber { get; set; }

        public string PlateState { get; set; }

        public DateTime OriginalTimestamp { get; set; }

        public MlpiReadAction ReadAction { get; set; }
    }
}
