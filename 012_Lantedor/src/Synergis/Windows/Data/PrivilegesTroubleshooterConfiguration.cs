 /*
  * Reads the PrivilegesTroubleshooter app setting as an on/off flag, giving false when the key is
  * missing or its text is not a boolean.
  */
 using System.Configuration;
namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Privileges troubleshooter availability populated from the app config.
    /// </summary>
    public static class PrivilegesTroubleshooterConfiguration
    {
        /// <summary>
        /// Checks if the privileges troubleshooter is enabled in the app config.
        /// Returns false if the value cannot be parsed.
        /// </summary>
        public static bool IsPrivilegesTroubleshooterEnabled()
        {
            var value = ConfigurationManager.AppSettings.Get("PrivilegesTroubleshooter");
            // bool.TryParse accepts "true" or "false" in any letter case and fails on null, so an
            // absent key lands in the false branch.
            if (!bool.TryParse(value, out var isEnabled))
            {
                return false;
            }

            return isEnabled;
        }
    }
}
