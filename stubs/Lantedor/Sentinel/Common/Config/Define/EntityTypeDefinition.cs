// Stand-in for the SDK's entity type metadata (the framework assembly is not here): whether an entity type is shown
// and can be queried.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public class EntityTypeDefinition
    {
        public EntityTypeDefinition(EntityType type, bool isDisplayed, bool isQueryable)
        {
            Type = type;
            IsDisplayed = isDisplayed;
            IsQueryable = isQueryable;
        }

        public EntityType Type { get; }

        public bool IsDisplayed { get; }

        public bool IsQueryable { get; }

        /// <summary>
        /// Whether the name of the entities of the type may be changed (the system configuration's may not).
        /// </summary>
        public bool IsNameEditable => IsDisplayed && Type != EntityType.SystemConfiguration;

        /// <summary>
        /// Whether privileges and partitions secure the entities of the type.
        /// </summary>
        public bool IsSecurable => IsDisplayed;

        /// <summary>
        /// The string id of the type's name (the string table is not here; each type has its own block of ids).
        /// </summary>
        public int NameResourceID => 100000 + (int)Type * 4;

        /// <summary>The string id of the type's plural name, in capitals.</summary>
        public int PluralNameUpperCaseResourceID => NameResourceID + 1;

        /// <summary>The string id of the type's plural name, in small letters.</summary>
        public int PluralNameLowerCaseResourceID => NameResourceID + 2;
    }
}
