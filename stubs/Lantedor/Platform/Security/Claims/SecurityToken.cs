// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): a plain, unsigned
// token: its audiences, its issuer, its end of validity, its claims and the certificate (thumbprint) its bearer must
// prove to hold, if any. It travels as base64 text of its XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Lantedor.Platform.Security.Claims
{
    public sealed class SecurityToken
    {
        private readonly List<string> m_audiences;
        private readonly List<Claim> m_claims;

        public SecurityToken(IEnumerable<string> audiences, string issuer, DateTime validTo, IEnumerable<Claim> claims, string requiredProof = null)
        {
            m_audiences = audiences.ToList();
            Issuer = issuer;
            ValidTo = validTo;
            m_claims = claims.ToList();
            RequiredProof = requiredProof;
        }

        public string Issuer { get; }

        public DateTime ValidTo { get; }

        public IEnumerable<Claim> Claims => m_claims;

        /// <summary>
        /// The thumbprint of the certificate the bearer must hold, or null.
        /// </summary>
        public string RequiredProof { get; }

        public IEnumerable<string> GetAudiences()
        {
            return m_audiences;
        }

        public bool HasAudience(string audience)
        {
            return m_audiences.Any(a => string.Equals(a, audience, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasAudienceWithPrefix(string prefix)
        {
            return m_audiences.Any(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        public string Serialize()
        {
            var element = new XElement("token",
                new XAttribute("issuer", Issuer ?? string.Empty),
                new XAttribute("validTo", ValidTo.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
                m_audiences.Select(a => new XElement("audience", a)),
                m_claims.Select(c => new XElement("claim", new XAttribute("type", c.Type), new XAttribute("value", c.Value))));
            if (RequiredProof != null)
            {
                element.Add(new XAttribute("proof", RequiredProof));
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(element.ToString(SaveOptions.DisableFormatting)));
        }

        /// <summary>
        /// Reads a token written by Serialize; throws FormatException for any other text.
        /// </summary>
        public static SecurityToken Parse(string token)
        {
            try
            {
                XElement element = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(token)));
                if (element.Name != "token")
                {
                    throw new FormatException("Not a security token.");
                }
                return new SecurityToken(
                    element.Elements("audience").Select(a => a.Value),
                    (string)element.Attribute("issuer"),
                    DateTime.Parse((string)element.Attribute("validTo"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                    element.Elements("claim").Select(c => new Claim((string)c.Attribute("type"), (string)c.Attribute("value"))),
                    (string)element.Attribute("proof"));
            }
            catch (Exception ex) when (ex is XmlException || ex is ArgumentNullException || ex is ArgumentException)
            {
                throw new FormatException("Not a security token.", ex);
            }
        }
    }
}
