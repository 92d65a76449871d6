// Stand-in for the OPC helper library (not available here): a client's write, as the item handle written and the value.
namespace dorronor.BRADATO.OPC.Library
{
    public class OPC_Command
    {
        public uint hItem;

        public object Value;

        public OPC_Command(uint _hItem, object _Value)
        {
            hItem = _hItem;
            Value = _Value;
        }
    }
}
