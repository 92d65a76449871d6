/*
 * Wraps a SourceSwitch so the graph's path search can add and compare edge weights. Adding keeps
 * the summed totals while carrying the newer sequence, so the next switch is judged against the
 * most recent source.
 */
using Lantedor.StreamManagement.WeightedGraph.Weight;

namespace Lantedor.StreamManagement.Playback.Cache
{
    internal class SourceSwitchWeight : IWeight<SourceSwitch>
    {
        public SourceSwitch ActualWeight { get; }

        public bool IsInfinite => false;
        public bool IsNull => false;

        public SourceSwitchWeight(SourceSequence sequence, double coveredTime, System.TimeSpan nearLiveThreshold)
        {
            // Each edge starts with one beginning of sequence and one preferred source counted
            // when those flags are set, and zero otherwise.
            ActualWeight = new SourceSwitch(sequence, coveredTime, sequence.IsBeginningOfSequence ? 1 : 0, sequence.PlaybackSource.IsPreferredSource ? 1 : 0, nearLiveThreshold);
        }

        private SourceSwitchWeight(SourceSwitch sourceSwitch)
        {
            ActualWeight = sourceSwitch;
        }

        public override string ToString()
        {
            return $"SourceSwitchWeight: {ActualWeight}";
        }

        public IWeight<SourceSwitch> AddWeight(IWeight<SourceSwitch> toAdd)
        {
            // This type never reports infinite or null, so these branches act only on other
            // weights that are passed in.
            if (toAdd.IsInfinite)
            {
                return toAdd;
            }
            if (toAdd.IsNull)
            {
                return new SourceSwitchWeight(ActualWeight);
            }

            return new SourceSwitchWeight(ActualWeight.ComputeAddWeight(toAdd.ActualWeight));
        }

        public object Clone()
        {
            return new SourceSwitchWeight(ActualWeight);
        }

        public int CompareTo(IWeight<SourceSwitch> other)
        {
            // An infinite other weight ranks after this one and a null one ranks before it;
            // otherwise SourceSwitch ordering decides, with the better path sorting lower.
            if (other.IsInfinite)
            {
                return -1;
            }
            if (other.IsNull)
            {
                return 1;
            }
            return ActualWeight.CompareTo(other.ActualWeight);
        }
    }
}
