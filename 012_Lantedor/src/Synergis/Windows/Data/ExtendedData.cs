/*
 * Column names that reports add to their result tables. Each constant's value equals its
 * identifier, so renaming a value changes the column name that every use of it must match.
 */
namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// The names of the columns that the reports add to their results (entity names, unit details, footer totals).
    /// </summary>
    public static class ExtendedData
    {
        public const string LprCameraDeviceName = "LprCameraDeviceName";
        public const string LprUnitName = "LprUnitName";
        public const string PatrollerName = "PatrollerName";
        public const string UnitName = "UnitName";
        public const string UnitManufacturer = "UnitManufacturer";
        public const string UnitModel = "UnitModel";
        public const string UnitTypeName = "UnitTypeName";
        public const string UnitIpAddress = "UnitIpAddress";
        public const string RoleCurrentServer = "RoleCurrentServer";
        public const string UnitFirmwareVersion = "UnitFirmwareVersion";
        public const string UnitTimeZone = "UnitTimeZone";
        public const string UnitTimeZoneName = "UnitTimeZoneName";
        public const string UserName = "UserName";
        public const string Password = "Password";
        /// <summary>
        /// The remaining constants name the footer total columns: one for reads, and one each for
        /// all hits and for enforced, not-enforced and rejected hits.
        /// </summary>
        public const string FooterTotalReadCount = "FooterTotalReadCount";
        public const string FooterTotalHitCount = "FooterTotalHitCount";
        public const string FooterTotalEnforcedHitsCount = "FooterTotalEnforcedHitsCount";
        public const string FooterTotalNotEnforcedHitsCount = "FooterTotalNotEnforcedHitsCount";
        public const string FooterTotalRejectedHitsCount = "FooterTotalRejectedHitsCount";
    }
}
