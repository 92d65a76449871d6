// Stand-in for the framework's application settings (the framework assembly is not here): what the client does with
// plug-in code that is not signed.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public enum SecurityAction
    {
        Allow,
        Prompt,
        Deny
    }
}
