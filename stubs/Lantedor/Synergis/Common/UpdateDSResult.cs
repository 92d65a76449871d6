// Stand-in for the framework (the framework assembly is not here): the outcome of saving the entity changes to the directory.
namespace Lantedor.Synergis.Common
{
    public class UpdateDSResult
    {
        public UpdateDSResult(bool success, SystemError error)
        {
            Success = success;
            Error = error;
        }

        public bool Success { get; }

        /// <summary>
        /// The error the directory reported, or null.
        /// </summary>
        public SystemError Error { get; }
    }
}
