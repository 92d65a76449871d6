// Stand-in for the SDK's entity queries (the framework assembly is not here): what every entity query carries, and how the
// in-process directory answers it (stubs/Lantedor/DirectoryServer): the entities of the directory filtered by the query.
using System;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public abstract class EntityQueryBase : Lantedor.Sentinel.Common.Interfaces.IEntityQuery
    {
        protected EntityQueryBase()
        {
            State = new EntityStateFilter();
        }

        /// <summary>
        /// The properties of the found entities that the proxy fetches with them.
        /// </summary>
        public ValidFlags ValidFlag { get; set; }

        public EntityStateFilter State { get; }

        /// <summary>
        /// Answers the query from the directory's entities.
        /// </summary>
        public abstract WFEntityQueryResult Execute(InProcessDirectory directory);

        /// <summary>
        /// The entity type of a directory entity, Unknown when the data file names no known type.
        /// </summary>
        public static EntityType GetEntityType(DirectoryEntity entity)
        {
            return Enum.TryParse(entity.Type, true, out EntityType type) ? type : EntityType.Unknown;
        }

        /// <summary>
        /// The state flags of a directory entity, read from its comma-separated state attribute.
        /// </summary>
        public static States GetStates(DirectoryEntity entity)
        {
            States states = States.None;
            foreach (string part in (entity.State ?? string.Empty).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(part, true, out States state))
                {
                    states |= state;
                }
            }
            return states;
        }
    }
}
