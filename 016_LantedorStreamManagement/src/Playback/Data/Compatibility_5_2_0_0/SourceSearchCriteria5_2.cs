/*
 * Older source search criteria, written to XML under SourceSearchCriteria and holding only the
 * source, the sort order and the result limit.
 */
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
	/// <summary>
	/// Description of SourceSearchCriteria.
	/// </summary>
    [XmlRoot("SourceSearchCriteria")]
    public class SourceSearchCriteria5_2 : QueryCriteria5_2
	{
        #region Constructors

        public SourceSearchCriteria5_2()
        { }

        /// <summary>
        /// Copies the three shared fields, with SourceCollection becoming Source.
        /// </summary>
        public SourceSearchCriteria5_2(SourceSearchCriteria sourceSearchCriteria)
        {
            Source = sourceSearchCriteria.SourceCollection;
            DateTimeAscending = sourceSearchCriteria.DateTimeAscending;
            MaximumResultsCount = sourceSearchCriteria.MaximumResultsCount;
        }

        #endregion

        #region Methods

        public override QueryCriteria Upgrade()
        {
            // No filter is passed here, so the constructor's default of null applies.
            return new SourceSearchCriteria(Source)
                   {
                       DateTimeAscending = DateTimeAscending,
                       MaximumResultsCount = MaximumResultsCount
                   };
        }
        #endregion
	}
}
