// Stand-in for the framework (the framework assembly is not here): the settings of the security suite's client applications.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public static class SecuritySuite
    {
        /// <summary>
        /// The settings of the running application.
        /// </summary>
        public static ApplicationConfigurationBase Settings => ApplicationConfigurationBase.GetCurrentConfiguration();
    }
}
