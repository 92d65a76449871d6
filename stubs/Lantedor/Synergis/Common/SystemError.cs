// Stand-in for the framework (the framework assembly is not here): an error the directory reports on a change: its kind, the entity it concerns and its message.
using System;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Common
{
    public class SystemError
    {
        public SystemError(ErrorType errorType, Guid guidParam, string exceptionMessage)
        {
            ErrorType = errorType;
            GuidParam = guidParam;
            ExceptionMessage = exceptionMessage;
        }

        public ErrorType ErrorType { get; }

        /// <summary>
        /// The entity the error concerns, or Guid.Empty.
        /// </summary>
        public Guid GuidParam { get; }

        public Guid Guid => GuidParam;

        public string ExceptionMessage { get; }

        /// <summary>
        /// The id of the error's text in the string table (0 when the error has only its exception message).
        /// </summary>
        public int ResourceId { get; set; }

        /// <summary>
        /// The exception that caused the error, or null.
        /// </summary>
        public Exception Origin { get; set; }

        /// <summary>
        /// The error's text: the string table's when it has one, else its exception message.
        /// </summary>
        public string GetResourceMessage()
        {
            return ResourceId != 0 ? TLanguage.GetString(ResourceId) : ExceptionMessage ?? ErrorType.ToString();
        }
    }
}
