// Stand-in for the LPR server (the directory server is not rebuilt here): carries out the LPR actions on the reads and
// hits of the in-process directory (see LprData): protecting and unprotecting a read or a hit (its protected and
// protectionExpiration attributes), deleting a hit, and deleting a read of an inventory. Other actions change nothing.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.DirectoryServer
{
    public static class LprActions
    {
        /// <summary>
        /// Carries out an action; false when it is not an LPR action or its read or hit is not in the directory.
        /// </summary>
        public static bool Apply(InProcessDirectory directory, RoutableAction action)
        {
            lock (directory)
            {
                switch (action)
                {
                    case ProtectLprEventAction protect:
                        return SetProtection(Find(directory, protect.EventId, protect.IsHit), true, protect.ProtectionExpiration);
                    case UnprotectLprEventAction unprotect:
                        return SetProtection(Find(directory, unprotect.EventId, unprotect.IsHit), false, null);
                    case DeleteLprHitAction delete:
                        return Remove(Find(directory, delete.HitId, true));
                    case ModifyMlpiReadAction modify when modify.ReadAction == MlpiReadAction.Delete:
                        return Remove(Find(directory, modify.ReadId, false));
                    default:
                        return false;
                }
            }
        }

        static XElement Find(InProcessDirectory directory, Guid id, bool isHit)
        {
            return (isHit ? LprData.Hits(directory) : LprData.Reads(directory)).FirstOrDefault(e => LprData.GetGuid(e, "id") == id);
        }

        static bool SetProtection(XElement element, bool isProtected, DateTime? expiration)
        {
            if (element == null)
            {
                return false;
            }
            element.SetAttributeValue("protected", isProtected ? "true" : "false");
            element.SetAttributeValue("protectionExpiration", expiration?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            return true;
        }

        static bool Remove(XElement element)
        {
            if (element == null)
            {
                return false;
            }
            element.Remove();
            return true;
        }
    }
}
