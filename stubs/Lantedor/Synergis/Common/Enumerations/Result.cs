// Stand-in for the framework's enumerations (the framework assembly is not here): the outcome of a diagnostic step or of a creation.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum Result
    {
        Success,
        Warning,
        Failure,
        Neutral,
        Ok = Success,
        Error = Failure,
        KO = Failure,
        SUCCESS = Success,
        FAILED = Failure,
    }
}
