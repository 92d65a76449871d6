// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the access token
// settings, read from the "GeneralSettings" section (element securityCenterAccessToken).
using System;
using Lantedor.Configuration;

namespace Lantedor.Platform.Security.Utilities
{
    [ConfigurationClass(DefaultName = "securityCenterAccessToken")]
    public class SecurityCenterAccessTokenConfiguration
    {
        public static SecurityCenterAccessTokenConfiguration Default { get; } = GlobalConfigurationManager.GetConfigurationSection<SecurityCenterAccessTokenConfiguration>("GeneralSettings");

        /// <summary>
        /// How long before its end a token is renewed, in seconds (default 5 minutes).
        /// </summary>
        [ConfigurationProperty(Name = "defaultRenewalThreshold", DefaultValue = 300)]
        public int DefaultRenewalThresholdInSeconds { get; set; }

        public TimeSpan DefaultRenewalThreshold => TimeSpan.FromSeconds(DefaultRenewalThresholdInSeconds);
    }
}
