// Stand-in for the LPR contracts (not available here): a hit (a read that matched a rule) and the reads it is made of.
using System;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    public class HitRead
    {
        public Guid Id { get; set; }

        public Guid SourceId { get; set; }

        public HitType HitType { get; set; }

        public HitUserAction ActionTaken { get; set; }

        public Guid LprRuleId { get; set; }

        public string RejectReason { get; set; }

        public DateTime Timestamp { get; set; }

        public Guid UserId { get; set; }

        public string Category { get; set; }

        public string State { get; set; }

        public string AcceptReason { get; set; }

        public string PermitId { get; set; }

        public string MatchPlate { get; set; }

        public string AttributesXml { get; set; }

        public PlateRead[] PlatesRead { get; set; }
    }
}
