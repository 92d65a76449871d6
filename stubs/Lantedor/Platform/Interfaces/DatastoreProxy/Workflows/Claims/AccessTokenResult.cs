// Stand-in for the directory client's token workflow (the directory server is not rebuilt): one issued token, or why it was not.
using System;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public sealed class AccessTokenResult
    {
        public AccessTokenResult(object correspondingInput, string tokenAsString, DateTime validityEnd)
        {
            CorrespondingInput = correspondingInput;
            TokenAsString = tokenAsString;
            ValidityEnd = validityEnd;
        }

        public AccessTokenResult(object correspondingInput, string errorDescription)
        {
            CorrespondingInput = correspondingInput;
            ErrorDescription = errorDescription;
        }

        public object CorrespondingInput { get; }

        public bool Success => ErrorDescription == null;

        public string TokenAsString { get; }

        public DateTime ValidityEnd { get; }

        public string ErrorDescription { get; }
    }
}
