// Stand-in for the framework's password strength estimation (the framework assembly is not here): rates a password by its
// length and the kinds of characters it mixes (lower case, upper case, digits, others).
using System.Linq;

namespace Lantedor.Security.PasswordStrengthEstimation
{
    public static class PasswordStrengthEstimator
    {
        public static PasswordStrength GetPasswordStrength(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return PasswordStrength.Blank;
            }
            int kinds = (password.Any(char.IsLower) ? 1 : 0) + (password.Any(char.IsUpper) ? 1 : 0) + (password.Any(char.IsDigit) ? 1 : 0)
                + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
            int score = kinds + (password.Length >= 8 ? 1 : 0) + (password.Length >= 12 ? 1 : 0) - 1;
            return (PasswordStrength)System.Math.Max((int)PasswordStrength.VeryWeak, System.Math.Min((int)PasswordStrength.VeryStrong, score));
        }
    }
}
