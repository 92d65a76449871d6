// Stand-in for the framework's enumerations (the framework assembly is not here): how a status or message is shown.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum DisplayStatus
    {
        Success,
        Warning,
        Error,
        NotVisible,
    }
}
