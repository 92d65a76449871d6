// Stand-in for the platform's authentication contract (the framework assembly is not here): the user's answer to a
// multi-factor challenge.
namespace Lantedor.Platform.Interfaces.Security
{
    public sealed class MultiFactorResponse
    {
        public string Response { get; set; }

        public AuthResult Result { get; set; }
    }
}
