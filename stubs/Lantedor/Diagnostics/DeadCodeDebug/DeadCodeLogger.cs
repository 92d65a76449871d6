// Stand-in for the framework's legacy category logger (the framework assembly is not here): writes a category's traces
// to the .NET trace listeners.
namespace Lantedor.Diagnostics.DeadCodeDebug
{
    public class DeadCodeLogger
    {
        public enum TraceLevel
        {
            Verbose,
            Info,
            Warning,
            Error
        }

        public DeadCodeLogger(string category)
        {
            Category = category;
        }

        public string Category { get; }

        public void Trace(TraceLevel level, string message)
        {
            System.Diagnostics.Trace.Write(message, Category + " " + level);
        }
    }
}
