// Stand-in for the LPR contracts (not available here): a plate read by an LPR unit. The images are held as the
// objects the client builds from the image bytes (image sources in the WPF client), so that the read itself needs no WPF.
using System;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    public class PlateRead
    {
        public Guid Id { get; set; }

        public Guid SourceId { get; set; }

        public HitType? HitType { get; set; }

        public bool IsProtected { get; set; }

        public bool IsHit { get; set; }

        public Guid LotId { get; set; }

        public Plate Plate { get; set; }

        public Guid PatrollerId { get; set; }

        public Guid PermitCategoryId { get; set; }

        public Guid UserId { get; set; }

        public Guid UnitId { get; set; }

        public Guid DeviceId { get; set; }

        public bool ManualRead { get; set; }

        public bool EditedRead { get; set; }

        public DateTime Timestamp { get; set; }

        public Guid ZoneId { get; set; }

        public Guid RuleId { get; set; }

        public string AttributesXml { get; set; }

        public short InventoryIndex { get; set; }

        public Location Location { get; set; }

        public string StreetFrom { get; set; }

        public string StreetTo { get; set; }

        public object LprImage { get; set; }

        public object ContextImage { get; set; }

        public object OverviewOrTireImage { get; set; }
    }
}
