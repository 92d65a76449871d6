// Stand-in for the SDK's actions (the framework assembly is not here): records a parking violation for a parking session.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class EnforceInLotViolationAction : RoutableAction
    {
        public EnforceInLotViolationAction()
            : base(ActionType.AddViolation)
        {
        }

        public Guid SessionId { get; set; }

        public ParkingSessionEventSubType ViolationReason { get; set; }
    }
}
