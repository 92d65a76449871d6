// Stand-in for the framework's resource base (the framework assembly is not here): the language the string tables
// answer in.
using System.Globalization;
using System.Threading;

namespace Lantedor.Sentinel.Resources
{
    public static class TBaseResource
    {
        /// <summary>
        /// Makes <paramref name="culture"/> the user interface language of this process.
        /// </summary>
        public static void OverrideLanguage(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
