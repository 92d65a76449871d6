/*
 * Describes how to reach a locator: its endpoint strings, certificate and secure-communication
 * flag, compared by value.
 */
using System;
using System.Collections.Generic;
using Lantedor.Net;

namespace Lantedor.Archiver.Common
{
    public class LocatorInfo : IEquatable<LocatorInfo>
    {
        public List<string> LocatorEndPoints { get; set; }
        public string Certificate { get; set; }
        public bool SecureCommunication { get; set; }
        public Guid LocatorId { get; set; }

        public LocatorInfo()
        {
            LocatorEndPoints = new List<string>();
            Certificate = String.Empty;
        }

        /// <summary>
        /// LocatorId takes no part, so infos with different ids but equal endpoints, certificate
        /// and flag compare equal.
        /// </summary>
        public bool Equals(LocatorInfo other)
        {
            return !ReferenceEquals(other, null) && ListEqualsHelper.ListEquals(LocatorEndPoints, other.LocatorEndPoints, true, false, null) && string.Equals(Certificate, other.Certificate) && SecureCommunication == other.SecureCommunication;
        }
    }
}
