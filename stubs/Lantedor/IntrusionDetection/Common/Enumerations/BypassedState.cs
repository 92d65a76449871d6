// Stand-in for the framework's enumeration (the framework assembly is not here): whether an intrusion input is bypassed.
namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    public enum BypassedState
    {
        NotBypassed,
        Bypassed
    }
}
