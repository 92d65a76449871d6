// Stand-in for the framework's password strength estimation (the framework assembly is not here): how hard a password is
// to guess.
namespace Lantedor.Security.PasswordStrengthEstimation
{
    public enum PasswordStrength
    {
        Blank,
        VeryWeak,
        Weak,
        Medium,
        Strong,
        VeryStrong
    }
}
