// Stand-in for the SDK's enumeration (the framework assembly is not here): the kinds of devices, which the queries carry as
// the byte sub-type of EntityType.Device; members as the code names them.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum DeviceType : byte
    {
        Undefined = 0,
        Input,
        Output,
        Relay,
        Mailbox,
        Door,
        Elevator,
        AccessPoint,
        EntryReader,
        GateController,
        IntrusionInput,
        IntrusionOutput,
        DormakabaInput,
        ACSUnit,
        Encoder,
        Hardware,
        Router,
        Server,
        Client,
        SecurityDesk,
        ControlModeParameters,
        ZoneParameters
    }
}
