// Stand-in for the framework's trademark string table (the texts are not here): a string is shown by its id, as [id].
using System.Globalization;

namespace Lantedor.Sentinel.Resources
{
    public static class TTrademark
    {
        public static string GetString(int id)
        {
            return "[" + id.ToString(CultureInfo.InvariantCulture) + "]";
        }
    }
}
