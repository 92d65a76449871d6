// Stand-in for the SDK's entity queries (the framework assembly is not here): finds the entities of some types whose name,
// logical id, state, sub-type and owner match, ordered by name, one page at a time. The in-process directory reads an
// entity's sub-type, custom type, external system type and external system from its attributes "subType", "customType",
// "externalSystemType" and "externalSystem", and its description from "description".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityPageQuery : EntityQueryBase
    {
        public EntityPageQuery()
        {
            EntityTypes = new EntityTypeCollection();
            CustomTypes = new List<Guid>();
            Page = 1;
            PageSize = -1;
            NameOrder = SortingOption.Ascending;
            ExcludedGuids = new List<Guid>();
            EntityGuids = new List<Guid>();
        }

        public EntityTypeCollection EntityTypes { get; }

        /// <summary>
        /// Custom entity types (guids) the custom entities found must have; none means any.
        /// </summary>
        public List<Guid> CustomTypes { get; }

        public List<Guid> ExcludedGuids { get; set; }

        public List<ExternalSystemType> EntityExternalSystemTypes { get; set; }

        public Guid ExternalSystem { get; set; }

        public bool ExcludeOfflineEntities { get; set; }

        public string Name { get; set; }

        public StringSearchMode NameSearchMode { get; set; }

        /// <summary>
        /// How Description is matched (Contains when not set); without a Description, when set, an entity whose
        /// description matches Name is found too.
        /// </summary>
        public StringSearchMode? DescriptionSearchMode { get; set; }

        /// <summary>
        /// When set, only the entities whose description matches it are found.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Only the entities whose custom field values lie in all these ranges are found (a value kept as the entity's
        /// customFieldValue element).
        /// </summary>
        public List<ICustomFieldRange> CustomFields { get; } = new List<ICustomFieldRange>();

        /// <summary>
        /// Whether only the entities that ExternalSystem masters are found, not those it only shares; the in-process
        /// directory keeps only an entity's master system ("externalSystem"), so both find the same entities.
        /// </summary>
        public bool ExternalSystemMasterOnly { get; set; }

        /// <summary>
        /// Whether only the entities that match the query are returned, without the related ones a directory may add;
        /// the in-process directory adds none.
        /// </summary>
        public bool StrictResults { get; set; }

        public int? LogicalId { get; set; }

        public SortingOption NameOrder { get; set; }

        /// <summary>
        /// The 1-based page to return; with a PageSize of -1 every result is returned.
        /// </summary>
        public int Page { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// The most results to consider (0 or less: no limit).
        /// </summary>
        public int MaxResultsCount { get; set; }

        public int TopResult { get; set; }

        /// <summary>
        /// When set, the result tells the position of each entity found among all the entities of the query's types.
        /// </summary>
        public bool ReturnIndexes { get; set; }

        /// <summary>
        /// When set, only the number of entities found (ResultCount) is returned.
        /// </summary>
        public bool CountOnly { get; set; }

        /// <summary>
        /// When not empty, only these entities are returned (their position, with ReturnIndexes, is still the one among
        /// all the entities of the query).
        /// </summary>
        public List<Guid> EntityGuids { get; }

        /// <summary>
        /// When not empty, only the members of these partitions are found (of their sub-partitions too with
        /// ExpandPartitions).
        /// </summary>
        public List<Guid> Partition { get; set; }

        /// <summary>
        /// The members of these partitions are left out.
        /// </summary>
        public List<Guid> ExcludedPartitions { get; set; }

        /// <summary>
        /// Whether Partition and ExcludedPartitions take in the partitions below them.
        /// </summary>
        public bool ExpandPartitions { get; set; }

        /// <summary>
        /// Whether the entity is within the query's scope (the partitions asked for); derived queries narrow it.
        /// </summary>
        protected virtual bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (Partition != null && Partition.Count > 0 && !IsMemberOfAny(directory, entity.Guid, Partition))
            {
                return false;
            }
            return ExcludedPartitions == null || ExcludedPartitions.Count == 0 || !IsMemberOfAny(directory, entity.Guid, ExcludedPartitions);
        }

        private bool IsMemberOfAny(InProcessDirectory directory, Guid entityGuid, IEnumerable<Guid> partitions)
        {
            var pending = new Queue<Guid>(partitions);
            var seen = new HashSet<Guid>();
            while (pending.Count > 0)
            {
                DirectoryEntity partition = directory.Find(pending.Dequeue());
                if (partition == null || !seen.Add(partition.Guid))
                {
                    continue;
                }
                if (partition.Members.Contains(entityGuid))
                {
                    return true;
                }
                if (ExpandPartitions)
                {
                    foreach (Guid member in partition.Members)
                    {
                        DirectoryEntity child = directory.Find(member);
                        if (child != null && GetEntityType(child) == EntityType.Partition)
                        {
                            pending.Enqueue(member);
                        }
                    }
                }
            }
            return false;
        }

        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            List<DirectoryEntity> all = directory.Entities.Where(entity => IsOfQueriedKind(entity) && IsInScope(directory, entity)).ToList();
            all = (NameOrder == SortingOption.Descending
                ? all.OrderByDescending(e => e.Name, StringComparer.CurrentCultureIgnoreCase)
                : all.OrderBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase)).ToList();

            List<DirectoryEntity> found = all.Where(entity => IsMatch(entity) && (EntityGuids.Count == 0 || EntityGuids.Contains(entity.Guid))).ToList();
            var result = new WFEntityQueryResult { ResultCount = found.Count };
            IEnumerable<DirectoryEntity> returned = found;
            int limit = MaxResultsCount > 0 ? MaxResultsCount : int.MaxValue;
            if (TopResult > 0)
            {
                limit = Math.Min(limit, TopResult);
            }
            returned = returned.Take(limit);
            if (PageSize > 0)
            {
                returned = returned.Skip(Math.Max(0, Page - 1) * PageSize).Take(PageSize);
            }
            if (CountOnly)
            {
                return result;
            }
            foreach (DirectoryEntity entity in returned)
            {
                result.Results.Add(entity.Guid);
                if (ReturnIndexes)
                {
                    result.ReturnedEntitiesWithIndex[entity.Guid] = all.IndexOf(entity) + 1;
                }
            }
            return result;
        }

        private bool IsOfQueriedKind(DirectoryEntity entity)
        {
            EntityType type = GetEntityType(entity);
            if (EntityTypes.Count > 0)
            {
                if (!EntityTypes.Contains(type))
                {
                    return false;
                }
                IList<byte> subTypes = EntityTypes[type];
                if (subTypes.Count > 0 && !(byte.TryParse(entity["subType"], NumberStyles.Integer, CultureInfo.InvariantCulture, out byte subType) && subTypes.Contains(subType)))
                {
                    return false;
                }
            }
            if (type == EntityType.CustomEntity && CustomTypes.Count > 0 && !(Guid.TryParse(entity["customType"], out Guid customType) && CustomTypes.Contains(customType)))
            {
                return false;
            }
            if (EntityExternalSystemTypes != null && EntityExternalSystemTypes.Count > 0)
            {
                ExternalSystemType owner = Enum.TryParse(entity["externalSystemType"], true, out ExternalSystemType value) ? value : ExternalSystemType.Lantedor;
                if (!EntityExternalSystemTypes.Contains(owner))
                {
                    return false;
                }
            }
            if (ExternalSystem != Guid.Empty && !(Guid.TryParse(entity["externalSystem"], out Guid externalSystem) && externalSystem == ExternalSystem))
            {
                return false;
            }
            States states = GetStates(entity);
            if (!State.Matches(states) || (ExcludeOfflineEntities && (states & States.Down) != 0))
            {
                return false;
            }
            return ExcludedGuids == null || !ExcludedGuids.Contains(entity.Guid);
        }

        private bool IsMatch(DirectoryEntity entity)
        {
            if (LogicalId.HasValue && entity.LogicalId != LogicalId)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Description) && !Matches(entity["description"], Description, DescriptionSearchMode ?? StringSearchMode.Contains))
            {
                return false;
            }
            if (!CustomFields.All(range => IsInRange(entity, range)))
            {
                return false;
            }
            if (string.IsNullOrEmpty(Name))
            {
                return true;
            }
            return Matches(entity.Name, Name, NameSearchMode)
                || (string.IsNullOrEmpty(Description) && DescriptionSearchMode.HasValue && Matches(entity["description"], Name, DescriptionSearchMode.Value));
        }

        private static bool Matches(string text, string pattern, StringSearchMode mode)
        {
            if (text == null)
            {
                return false;
            }
            switch (mode)
            {
                case StringSearchMode.StartsWith:
                    return text.StartsWith(pattern, StringComparison.CurrentCultureIgnoreCase);
                case StringSearchMode.EndsWith:
                    return text.EndsWith(pattern, StringComparison.CurrentCultureIgnoreCase);
                case StringSearchMode.Equals:
                    return string.Equals(text, pattern, StringComparison.CurrentCultureIgnoreCase);
                default:
                    return text.IndexOf(pattern, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// Whether the entity's value of the range's custom field lies within the range's bounds (a range of
        /// CustomFieldRange&lt;T&gt;); an entity without a value is out of any bounded range.
        /// </summary>
        private static bool IsInRange(DirectoryEntity entity, ICustomFieldRange range)
        {
            Type rangeType = range.GetType();
            if (!rangeType.IsGenericType || rangeType.GetGenericTypeDefinition() != typeof(CustomFieldRange<>))
            {
                return true;
            }
            var lowerOperator = (FieldRangeType)rangeType.GetProperty("LowerBoundOperator").GetValue(range);
            var upperOperator = (FieldRangeType)rangeType.GetProperty("UpperBoundOperator").GetValue(range);
            if (lowerOperator == FieldRangeType.None && upperOperator == FieldRangeType.None)
            {
                return true;
            }
            XElement element = entity.Element.Elements("customFieldValue").FirstOrDefault(e => (Guid?)e.Attribute("guid") == range.CustomFieldGuid);
            if (element == null)
            {
                return false;
            }
            Type valueType = rangeType.GetGenericArguments()[0];
            object value = TypeDescriptor.GetConverter(valueType).ConvertFromString(null, CultureInfo.InvariantCulture, element.Value);
            return IsWithin(value, rangeType.GetProperty("LowerBound").GetValue(range), lowerOperator, true)
                && IsWithin(value, rangeType.GetProperty("UpperBound").GetValue(range), upperOperator, false);
        }

        private static bool IsWithin(object value, object bound, FieldRangeType boundOperator, bool isLowerBound)
        {
            int comparison = boundOperator == FieldRangeType.None || boundOperator == FieldRangeType.Custom ? 0 : System.Collections.Comparer.DefaultInvariant.Compare(value, bound);
            switch (boundOperator)
            {
                case FieldRangeType.GreaterOrEqual:
                    return comparison >= 0;
                case FieldRangeType.LessOrEqual:
                    return comparison <= 0;
                case FieldRangeType.LessThan:
                    return isLowerBound ? comparison > 0 : comparison < 0;
                case FieldRangeType.Equal:
                    return comparison == 0;
                default:
                    return true;
            }
        }
    }
}
