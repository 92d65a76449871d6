// Stand-in for the framework's telnet debug console (the framework assembly is not here): the console a running client
// exposes for diagnostics; here it only keeps what it was created with.
namespace Lantedor.Net
{
    public class TelnetDebugConsole
    {
        public const string DefaultLogger = "default";

        public TelnetDebugConsole(string applicationName, string codeBase, string command)
        {
            ApplicationName = applicationName;
            CodeBase = codeBase;
            Command = command;
        }

        public string ApplicationName { get; }

        public string CodeBase { get; }

        public string Command { get; }
    }
}
