/*
 * Search criteria for sources, holding only the collection and filter passed to the base; the
 * parameterless form passes Guid.Empty alone.
 */
using System;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    [XmlRoot("SourceSearchCriteria2")]
    public class SourceSearchCriteria : QueryCriteria
    {
        #region Constructors

        public SourceSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null) : base(sourceColl, filter)
        {
        }

        public SourceSearchCriteria() : base(Guid.Empty)
        {
        }

        #endregion
    }
}
