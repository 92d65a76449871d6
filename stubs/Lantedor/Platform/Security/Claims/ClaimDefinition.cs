// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): a claim type and the type of its value.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security.Claims;

namespace Lantedor.Platform.Security.Claims
{
    public sealed class ClaimDefinition<T>
    {
        public ClaimDefinition(string claimType)
        {
            ClaimType = claimType;
        }

        public string ClaimType { get; }

        public Claim CreateClaim(T value)
        {
            return new Claim(ClaimType, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public bool TryGetValue(ClaimsIdentity identity, out T value)
        {
            Claim claim = identity?.Claims.FirstOrDefault(c => c.Type == ClaimType);
            if (claim != null)
            {
                try
                {
                    value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, claim.Value);
                    return true;
                }
                catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex.InnerException is FormatException)
                {
                }
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// The claim's value; default when the identity has no such claim.
        /// </summary>
        public T GetValue(ClaimsIdentity identity)
        {
            TryGetValue(identity, out T value);
            return value;
        }
    }
}
