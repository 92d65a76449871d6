using System;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Object holding information and sorting rules between two sources.
    /// </summary>
    internal sealed class SourceSwitch : IComparable<SourceSwitch>
    {
        static readonly TimeSpan s_nearLiveTolerance = TimeSpan.FromSeconds(2);

        readonly SourceSequence m_sequence;
        readonly TimeSpan m_nearLiveThreshold;

        /// <summary>
        /// Represents the amount of time that can be covered with this source.
        /// </summary>
        public double CoverageSum { get; }

        /// <summary>
        /// Represents the number of begin of sequences.
        /// </summary>
        public int BeginningOfSequenceSum { get; }

        /// <summary>
        /// Represents the number of source switches.
        /// </summary>
        public int SwitchSum { get; }

        /// <summary>
        /// Represents the number of changes of source.
        /// </summary>
        public int UniqueSourceSum { get; }

        public int PreferredSourceSum { get; }

        /// <summary>
        /// Live ranges end at DateTime.MaxValue and are left out. Only recorded ranges that end
        /// within the threshold of now count as near live.
        /// </summary>
        public bool IsNearLive => m_sequence.Range.EndTime < DateTime.MaxValue && m_sequence.Range.EndTime >= (DateTime.UtcNow - m_nearLiveThreshold);

        internal SourceSwitch(SourceSequence sequence, double coveredTime, int beginningOfSequence, int preferredSource, TimeSpan nearLiveThreshold)
        {
            m_sequence = sequence;
            m_nearLiveThreshold = nearLiveThreshold;
            CoverageSum = coveredTime;
            BeginningOfSequenceSum = beginningOfSequence;
            PreferredSourceSum = preferredSource;
        }

        private SourceSwitch(SourceSwitch other, double coveredRangeSum, int switchSum, int uniqueSourceSum, int beginningOfSequenceSum, int preferredSourceSum, TimeSpan nearLiveThreshold)
            : this(other.m_sequence, coveredRangeSum, beginningOfSequenceSum, preferredSourceSum, nearLiveThreshold)
        {
            SwitchSum = switchSum;
            UniqueSourceSum = uniqueSourceSum;
        }

        public override string ToString()
        {
            return $"[SourceSwitch CoverageSum={CoverageSum} SwitchSum={SwitchSum} Beginning of Sequence={BeginningOfSequenceSum}";
        }

        /// <summary>
        /// A negative result means this switch is better. Comparisons are reversed where higher is
        /// better.
        /// </summary>
        public int CompareTo(SourceSwitch proposedSwitch)
        {
            if (PreferredSourceSum != proposedSwitch.PreferredSourceSum)
            {
                return proposedSwitch.PreferredSourceSum.CompareTo(PreferredSourceSum);
            }

            //Inside the near live, choose the source with the fewest switches
            if (IsNearLive && proposedSwitch.IsNearLive && TimeHelper.AbsoluteValue(TimeSpan.FromMilliseconds(CoverageSum - proposedSwitch.CoverageSum)) < s_nearLiveTolerance)
            {
                return SwitchSum.CompareTo(proposedSwitch.SwitchSum);
            }

            //Outside the near live, choose the source that covers the most time (fewer switches, etc)
            if (CoverageSum != proposedSwitch.CoverageSum)
            {
                return proposedSwitch.CoverageSum.CompareTo(CoverageSum);
            }

            //If both sources cover the same window, choose the one with the least amount of switches
            if (SwitchSum != proposedSwitch.SwitchSum)
            {
                return SwitchSum.CompareTo(proposedSwitch.SwitchSum);
            }

            //If the source switches amount is the same among both sources, chose the one with the least amount of unique switches
            if (UniqueSourceSum != proposedSwitch.UniqueSourceSum)
            {
                return UniqueSourceSum.CompareTo(proposedSwitch.UniqueSourceSum);
            }

            //If the source switches amount is the same among both sources, chose the one with the most beginning of sequence
            if (BeginningOfSequenceSum != proposedSwitch.BeginningOfSequenceSum)
            {
                return proposedSwitch.BeginningOfSequenceSum.CompareTo(BeginningOfSequenceSum);
            }

            return 0;
        }

        /// <summary>
        /// Appends the other edge to this accumulated path. The result keeps the other edge's
        /// sequence, so the next switch is measured from the latest source.
        /// </summary>
        public SourceSwitch ComputeAddWeight(SourceSwitch other)
        {
            return new SourceSwitch(other,
                CoverageSum + other.CoverageSum,
                SwitchSum + (m_sequence.PlaybackSource.OnSameServer(other.m_sequence.PlaybackSource) ? 0 : 1),
                UniqueSourceSum + (m_sequence.Source.Equals(other.m_sequence.Source) ? 0 : 1),
                BeginningOfSequenceSum + other.BeginningOfSequenceSum,
                PreferredSourceSum + other.PreferredSourceSum,
                m_nearLiveThreshold);
        }
    }
}
