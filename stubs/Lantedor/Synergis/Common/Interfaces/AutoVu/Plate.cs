// Stand-in for the LPR contracts (not available here): a licence plate as read.
namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    public class Plate
    {
        public Plate(string value)
        {
            Value = value ?? string.Empty;
        }

        public string Value { get; set; }

        public string State { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
