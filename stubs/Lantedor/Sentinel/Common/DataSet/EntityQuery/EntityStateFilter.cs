// Stand-in for the SDK's entity queries (the framework assembly is not here): the states an entity must not have to be in
// the results of a query.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public sealed class EntityStateFilter
    {
        public States MustBeOff { get; private set; }

        public void StateMustBeOff(States state)
        {
            MustBeOff |= state;
        }

        public bool Matches(States states)
        {
            return (states & MustBeOff) == States.None;
        }

        /// <summary>
        /// The state (given as its flags' value) must be off.
        /// </summary>
        public void StateMustBeOff(long state)
        {
            StateMustBeOff((States)state);
        }
    }
}
