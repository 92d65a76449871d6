// Stand-in for the SDK's entity queries (the framework assembly is not here): the entities of some types that are in some
// running states (read from the entity's state in the in-process directory), applications of some kinds only when given.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityRunningStateQuery : EntityQueryBase
    {
        public EntityRunningStateQuery()
        {
            EntityTypes = new EntityTypeCollection();
            RunningStates = new Collection<RunningState>();
            ApplicationTypesFilter = new Collection<ApplicationType>();
        }

        public EntityTypeCollection EntityTypes { get; }

        /// <summary>
        /// The running states the entities found are in; none means any.
        /// </summary>
        public Collection<RunningState> RunningStates { get; set; }

        /// <summary>
        /// The kinds of the applications found (from their attribute "applicationType"); none means any.
        /// </summary>
        public Collection<ApplicationType> ApplicationTypesFilter { get; set; }

        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            var result = new WFEntityQueryResult();
            foreach (DirectoryEntity entity in directory.Entities)
            {
                EntityType type = GetEntityType(entity);
                if ((EntityTypes.Count > 0 && !EntityTypes.Contains(type)) || !State.Matches(GetStates(entity)))
                {
                    continue;
                }
                if (RunningStates != null && RunningStates.Count > 0 && !RunningStates.Contains(GetRunningState(entity)))
                {
                    continue;
                }
                if (type == EntityType.Application && ApplicationTypesFilter != null && ApplicationTypesFilter.Count > 0
                    && !(Enum.TryParse(entity["applicationType"], true, out ApplicationType applicationType) && ApplicationTypesFilter.Contains(applicationType)))
                {
                    continue;
                }
                result.Results.Add(entity.Guid);
            }
            result.ResultCount = result.Results.Count;
            return result;
        }

        /// <summary>
        /// The running state among the entity's state words (NotRunning when it has none).
        /// </summary>
        private static RunningState GetRunningState(DirectoryEntity entity)
        {
            foreach (string part in (entity.State ?? string.Empty).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(part, true, out RunningState runningState) && Enum.IsDefined(typeof(RunningState), runningState))
                {
                    return runningState;
                }
            }
            return RunningState.NotRunning;
        }
    }
}
