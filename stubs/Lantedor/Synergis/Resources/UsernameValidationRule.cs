// Stand-in for the framework's shared validation rules (the framework assembly is not here): a Windows account
// name, as user, DOMAIN\user or user@domain.
using System.Globalization;
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Resources
{
    public class UsernameValidationRule : ValidationRule
    {
        private static readonly char[] s_invalidCharacters = { '"', '/', '[', ']', ':', ';', '|', '=', ',', '+', '*', '?', '<', '>' };

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string username = value as string;
            if (string.IsNullOrWhiteSpace(username) || username.IndexOfAny(s_invalidCharacters) >= 0)
            {
                return new ValidationResult(false, TLanguage.GetString(12265));
            }
            int separator = username.IndexOf('\\');
            if (separator >= 0 && (separator == 0 || separator == username.Length - 1 || username.IndexOf('\\', separator + 1) >= 0))
            {
                return new ValidationResult(false, TLanguage.GetString(12265));
            }
            int at = username.IndexOf('@');
            if (at >= 0 && (separator >= 0 || at == 0 || at == username.Length - 1 || username.IndexOf('@', at + 1) >= 0))
            {
                return new ValidationResult(false, TLanguage.GetString(12265));
            }
            return ValidationResult.ValidResult;
        }
    }
}
