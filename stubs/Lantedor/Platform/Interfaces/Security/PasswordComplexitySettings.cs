// Stand-in for the platform's authentication contract (the framework assembly is not here): the rules a new password
// must follow.
namespace Lantedor.Platform.Interfaces.Security
{
    public sealed class PasswordComplexitySettings
    {
        /// <summary>
        /// The fewest characters a password may have.
        /// </summary>
        public int MinimumLength { get; set; }
    }
}
