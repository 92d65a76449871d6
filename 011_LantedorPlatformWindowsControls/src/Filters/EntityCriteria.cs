using System;
using System.Collections.Generic;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Windows.Data.Criterias;
using System.Xml.Serialization;
using System.Text;
using System.Linq;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// ----------------------------------------------------------------------------------------------------
    /// <summary>
    /// Implementation of the criteria for the entity filter.
    /// </summary>
    /// ----------------------------------------------------------------------------------------------------------
    [XmlRoot]
    public class EntityCriteria : Criteria, IEquatable<EntityCriteria>
    {
        #region Public properties

        [XmlElement]
        public List<Guid> ExcludedEntities { get; set; }

        [XmlElement]
        public List<Guid> IncludedEntities { get; set; }

        [XmlAttribute]
        public bool RequiresExpansion { get; set; }

        #endregion Public properties

        #region Public Constructors

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityCriteria"/> class.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public EntityCriteria()
        {
            IncludedEntities = new List<Guid>();
            ExcludedEntities = new List<Guid>();
        }

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public EntityCriteria(EntityCriteria value)
        {
            IncludedEntities = value.IncludedEntities == null ? null : new List<Guid>(value.IncludedEntities);
            ExcludedEntities = value.ExcludedEntities == null ? null : new List<Guid>(value.ExcludedEntities);
            RequiresExpansion = value.RequiresExpansion;
        }

        #endregion Public Constructors

        #region Public Methods

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Builds a criteria summary from a list of entities, by taking the names of the first 
        /// <paramref name="maximumNumberOfElements"/> on the list. The list is sorted first, then piled up in chunks
        /// so that the list is contiguous and sorted.
        /// </summary>
        /// <param name="proxy"> Data store proxy</param>
        /// <param name="entities"> List of entities to build the summary from </param>
        /// <param name="maximumNumberOfElements"> The maximum number of elements to take </param>
        /// ------------------------------------------------------------------------------------------------
        public static CriteriaSummary BuildSummaryFromEntities(IDatastoreProxy proxy, IList<Guid> entities, int maximumNumberOfElements = 5)
        {
            var entityNames = new List<string>();
            var splittedNames = new List<string>();
            int itemCount = 1;

            PrefetchHelper.PrefetchEntitiesStandard(proxy, entities, ValidFlags.LogicFolder | ValidFlags.Types);

            foreach (var entity in entities)
            {
                var boEntity = proxy.EntityManager.GetEntity<IBOEntity>(entity);
                if (boEntity != null)
                {
                    entityNames.Add(boEntity.Name);
                }
                else if (proxy.VisitorManager != null)
                {
                    var visitorInfo = proxy.VisitorManager.GetVisitor(entity);
                    if (visitorInfo != null)
                    {
                        entityNames.Add(visitorInfo.Name);
                    }
                }
                
                if (itemCount >= maximumNumberOfElements)
                {
                    break;
                }
                itemCount++;
            }

            //Sort the list for consistent display and to be able to have several row of text
            entityNames.Sort();

            if (entities.Count - itemCount > 0)
            {
                entityNames.Add("...");
            }

            //Build a contiguous and sorted list in chunks with the first entities
            var chunk = new StringBuilder();
            foreach (var entityName in entityNames)
            {
                if (chunk.Length + entityName.Length > 100)
                {
                    splittedNames.Add(chunk.ToString());
                    chunk.Clear();
                }
                //Separate entities with commas to free space on the list
                chunk.AppendFormat("{0}, ", entityName);
            }
            //Remove last comma if it exists
            if(chunk.Length > 2)
            {
                chunk = chunk.Remove(chunk.Length - 2, 2);
            }

            splittedNames.Add(chunk.ToString());

            var summary = new CriteriaSummary();
            foreach (var name in splittedNames)
                summary.Add(null, name);
            
            return summary;
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes the criteria from the fields.
        /// </summary>
        /// <param name="proxy"> The data store proxy.</param>
        /// <param name="fieldName"> The field name.</param>
        /// <param name="value"> The field's value.</param>
        /// <param name="fields"> The fields collection that the values were extracted from.</param>
        /// ----------------------------------------------------------------------------------------------------
        public override void InitializeFromFields(IDatastoreProxy proxy, string fieldName, object value, FieldsCollection fields)
        {
            base.InitializeFromFields(proxy, fieldName, value, fields);

            var guid = value as Guid?;

            if (guid != null)
            {
                var entity = proxy.EntityManager.GetEntity<IBOEntity>(guid.Value);
                if (entity != null && IncludedEntities != null)
                {
                    IncludedEntities.Add(guid.Value);
                    RequiresExpansion = GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type);
                }
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the specified entity criteria is equal to this one.
        /// </summary>
        /// <param name="other"> The other criteria.</param>
        /// ----------------------------------------------------------------------------------------------------
        public bool Equals(EntityCriteria other)
        {
            if (other != null &&
                 RequiresExpansion == other.RequiresExpansion &&
                 IncludedEntities.Count == other.IncludedEntities.Count &&
                 ExcludedEntities.Count == other.ExcludedEntities.Count &&
                 IncludedEntities.All(entityGuid => other.IncludedEntities.Contains(entityGuid)) &&
                 ExcludedEntities.All(entityGuid => other.ExcludedEntities.Contains(entityGuid))
                )
            {
                return true;
            }

            return false;
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a human readable summary of the criteria.
        /// </summary>
        /// <param name="proxy">The datastore proxy.</param>
        /// ----------------------------------------------------------------------------------------------------
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            if (IncludedEntities != null && (ExcludedEntities == null || ExcludedEntities.Count == 0))
            {
                var sum = BuildSummaryFromEntities(proxy, IncludedEntities, MaximumNumberOfElementsInSummary);
                if (sum != null)
                    return sum;
            }

            return base.GetSummary(proxy);
        }

        #endregion Public Methods
    }
}
