using System.Collections.Generic;
using Lantedor.Synergis.Common;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A virtual view with a flat list of entity items.
    /// </summary>
    public class EntityBrowserApplicationVirtualView : EntityBrowserVirtualView
    {
        #region Properties
        /// <summary>
        /// Gets or sets the application types that should be included in the results.
        /// </summary>
        public List<ApplicationType> ApplicationTypes { get; private set; }

        /// <summary>
        /// Gets the default entity types to use if none were specified.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection()
        {
            // Areas are not supported in the applications browser, and so we make sure that
            // the entity types to query do not contain any area entity type.
            { EntityType.Application }
        };
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowserApplicationVirtualView"/> class.
        /// </summary>
        public EntityBrowserApplicationVirtualView() : base()
        {
            ApplicationTypes = new List<ApplicationType>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the page query.
        /// </summary>
        protected override EntityPageQuery CreatePageQuery()
        {
            return new ApplicationPageQuery(ApplicationTypes);
        }
        #endregion
    }
}
