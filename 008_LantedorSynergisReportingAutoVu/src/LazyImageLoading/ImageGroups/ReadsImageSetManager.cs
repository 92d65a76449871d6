/*
 * Set manager for plate read reports: every registration through the base class creates a
 * ReadsImageFieldSet over the given columns, with the tire or overview column included when one is
 * supplied.
 */
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public class ReadsImageSetManager : LprImageSetManager
    {
        public ReadsImageSetManager(IFieldCollection reportFields) : base  (reportFields)
        {
        }

        protected override ILprImageFieldSet CreateImageSet(string plateReadField, string lprImageField, string contextImageField,
            string tireOrOverviewImageField)
        {
            return new ReadsImageFieldSet(plateReadField, lprImageField, contextImageField, tireOrOverviewImageField);
        }
    }
}
