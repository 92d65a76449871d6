/*
 * Reference has an empty body and does nothing when called.
 */
namespace Lantedor.ServiceModel.Host
{
    public class HostReference32
    {
        public static void Reference()
        {
        }
    }
}
