// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the token audiences a validator
// accepts, each with the issuers trusted for it (none listed: the validator's trust manager decides).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Security.Claims
{
    public sealed class SecurityTokenHandlerConfigBuilder
    {
        private readonly List<Handler> m_handlers = new List<Handler>();

        public void Register(string audience, bool isPrefix = false, IEnumerable<string> trustedIssuers = null)
        {
            m_handlers.Add(new Handler(audience, isPrefix, trustedIssuers?.ToList() ?? new List<string>()));
        }

        /// <summary>
        /// The issuers trusted for the first accepted audience of the token; null when no audience is accepted.
        /// </summary>
        public IList<string> FindTrustedIssuers(SecurityToken token)
        {
            Handler handler = m_handlers.FirstOrDefault(h => h.IsPrefix ? token.HasAudienceWithPrefix(h.Audience) : token.HasAudience(h.Audience));
            return handler?.TrustedIssuers;
        }

        private sealed class Handler
        {
            public Handler(string audience, bool isPrefix, List<string> trustedIssuers)
            {
                Audience = audience;
                IsPrefix = isPrefix;
                TrustedIssuers = trustedIssuers;
            }

            public string Audience { get; }

            public bool IsPrefix { get; }

            public List<string> TrustedIssuers { get; }
        }
    }
}
