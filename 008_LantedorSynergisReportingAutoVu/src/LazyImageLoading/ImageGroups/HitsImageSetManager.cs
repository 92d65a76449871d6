/*
 * Set manager for hit reports: every field set registered through the base RegisterImageSet is a
 * HitsImageFieldSet bound to the one hit read column given here.
 */
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public class HitsImageSetManager : LprImageSetManager
    {
        protected readonly string HitReadColumn;
        public HitsImageSetManager(IFieldCollection reportFields, string hitReadColumn) : base(reportFields)
        {
            Guard.ArgumentNotNullOrEmptyString(hitReadColumn, "hitReadColumn");
            HitReadColumn = hitReadColumn;
        }
        /// <summary>
        /// The base class calls this for each registration; LegacyHitsImageSetManager overrides it
        /// again.
        /// </summary>
        protected override ILprImageFieldSet CreateImageSet(string plateReadField, string lprImageField, string contextImageField,
            string tireOrOverviewImageField)
        {
            return new HitsImageFieldSet(plateReadField, lprImageField, contextImageField, tireOrOverviewImageField, HitReadColumn);
        }
    }
}
