/*
 * Configuration section read from the general settings when Default is first initialized; its
 * flag, off by default, lets the builder choose service media access tokens.
 */
using Lantedor.Configuration;

namespace Lantedor.StreamManagement.Security
{
  [ConfigurationClass(DefaultName = "mediaSecurityInformation")]
  public class SecurityInformationSourceConfiguration
  {
    public static SecurityInformationSourceConfiguration Default { get; } = GlobalConfigurationManager.GetConfigurationSection<SecurityInformationSourceConfiguration>("GeneralSettings");

    [ConfigurationProperty(DefaultValue = false)]
    public bool UseServiceMediaAccessTokens { get; set; }
  }
}
