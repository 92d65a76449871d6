/*
 * Set manager used by the hits export path: it keeps the hit column from its base class and adds
 * the datastore proxy. It hands both to every LegacyHitsImageFieldSet it creates, so each field
 * set can look up the device entity behind a read.
 */
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Reporting.AutoVu.LazyImageLoading.ImageGroups
{
    public class LegacyHitsImageSetManager : HitsImageSetManager
    {
        private readonly IDatastoreProxy m_proxy;

        public LegacyHitsImageSetManager(IFieldCollection reportFields, string hitReadColumn, IDatastoreProxy proxy)
            : base(reportFields, hitReadColumn)
        {
            Guard.ArgumentNotNull(proxy, "proxy");
            m_proxy = proxy;
        }

        protected override ILprImageFieldSet CreateImageSet(string plateReadField, string lprImageField, string contextImageField,
            string tireOrOverviewImageField)
        {
            return new LegacyHitsImageFieldSet(plateReadField, lprImageField, contextImageField, tireOrOverviewImageField,
                HitReadColumn, m_proxy);
        }
    }
}
