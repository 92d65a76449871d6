// Stand-in for the framework's general settings (not available here): where memory dumps are written.
namespace Lantedor.Configuration.Settings.Sections
{
    [ConfigurationClass(DefaultName = "errorHandling")]
    public class ErrorHandlingSection
    {
        [ConfigurationProperty(DefaultValue = "Dumps")]
        public string DumpFolder { get; set; }
    }
}
