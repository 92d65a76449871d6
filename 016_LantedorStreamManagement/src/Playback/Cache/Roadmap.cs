using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Roadmap to the available data
    /// </summary>
    internal class Roadmap : IEnumerable<SourceSequence>
    {
        #region private fields

        /// <summary>
        /// Backend list to quickly navigate to the wanted playback source.
        /// </summary>
        private LinkedList<SourceSequence> m_sequenceRoadmap = new LinkedList<SourceSequence>();

        /// <summary>
        /// The area of the roadmap that needs to be refreshed
        /// </summary>
        private IDateTimeRange m_dirtyRegion;

        #endregion

        #region public properties

        /// <summary>
        /// It's when the region to refresh is unknow
        /// </summary>
        public bool IsCompletelyDirty { get; private set; }

        /// <summary>
        /// True when the partial dirty region is known (and not completely dirty)
        /// </summary>
        public bool HasDirtyRegion
        {
            // A region kept while completely dirty is never reported.
            get { return !IsCompletelyDirty && m_dirtyRegion != null; }
        }

        /// <summary>
        /// Gets the sections of the roadmap that needs to be refreshed
        /// </summary>
        public IDateTimeRange PartialDirtyRegion
        {
            get { return IsCompletelyDirty ? null : m_dirtyRegion; }
        }

		#endregion

		#region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Roadmap()
        {
            //Ask for the data to be refreshed
            SetCompletelyDirty();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Explicitly state that the whole roadmap should be updated (as there's no region specified)
        /// </summary>
        public void SetCompletelyDirty()
        {
            IsCompletelyDirty = true;
            m_dirtyRegion = null;
        }

        /// <summary>
        /// Change the dirty region that need to be updated (if not already dirty)
        /// </summary>
        /// <param name="dirtyRegion">Region to refresh, but can only be a part of the whole roadmap</param>
        public void UpdateDirtyRegion(IDateTimeRange dirtyRegion)
        {
            //Already completely dirty, so no need to update that.
            if (IsCompletelyDirty)
            {
                return;
            }

            //if there's no existing dirty region, save this one
            if (!HasDirtyRegion)
            {
                // The region is copied, so later changes to the caller's range object do not move
                // the dirty region.
                m_dirtyRegion = new DateTimeRange(dirtyRegion);
            }
            
            // Make sure that the range to update is not disjoined
            else if ((DateTimeRangeHelper.Intersect(m_dirtyRegion, dirtyRegion, false) == null)
                && m_dirtyRegion.EndTime != dirtyRegion.StartTime
                && m_dirtyRegion.StartTime != dirtyRegion.EndTime)
            {
                SetCompletelyDirty();
            }
            //merge the new incremented one to have one bigger dirty range
            else
            {
                // Overlapping or touching regions merge, e.g. 10:00-10:05 and 10:05-10:10 become
                // 10:00-10:10.
                m_dirtyRegion = DateTimeRangeHelper.Union(m_dirtyRegion, dirtyRegion);
            }
        }

        /// <summary>
        /// Setter for the roadmap, with extra cleaning
        /// </summary>
        /// <param name="collection"></param>
        public void SetCompleteContent(IEnumerable<SourceSequence> collection)
        {
            // The collection is taken in its enumeration order; the searches assume it is already
            // sorted by time.
            m_sequenceRoadmap = new LinkedList<SourceSequence>(collection);
            m_dirtyRegion = null;
            IsCompletelyDirty = false;
        }

        /// <summary>
        /// Clears all the places
        /// </summary>
        public void Clear()
        {
            m_sequenceRoadmap.Clear();
            m_dirtyRegion = null;
            // After clearing, nothing is known, so the next refresh must cover everything.
            IsCompletelyDirty = true;
        }

        public RoadmapNode FindNearest(IDateTimeRange requestedRange, bool isForward)
        {
            // Forward searches from the range start and backward from its end, so a sequence
            // overlapping the requested range is found in either direction.
            return FindNearest(isForward ? requestedRange.StartTime : requestedRange.EndTime, isForward);
        }

        /// <summary>
	    /// Returns the first sequence that contains or is contained to the time
        /// Basically, the closest sequence in the direction gievn
        /// returns null if time is out of the roadmap
	    /// </summary>
	    public RoadmapNode FindNearest(DateTime time, bool isForward)
        {
            // Forward picks the first sequence ending after the time, which may start after it;
            // backward picks the last sequence starting before it. A sequence ending exactly at
            // the time is skipped going forward.
            var node = (isForward ? m_sequenceRoadmap.Nodes().FirstOrDefault(item => item.Value.Range.EndTime > time)
                : m_sequenceRoadmap.ReversedNodes().FirstOrDefault(item => item.Value.Range.StartTime < time));

            return node != null ? new RoadmapNode(node) : null;
        }


	    /// <summary>
        /// Returns an enumerator that iterates the roadmap
        /// </summary>
        public IEnumerator<SourceSequence> GetEnumerator()
        {
            return m_sequenceRoadmap.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public LinkedList<SourceSequence> AsSourceSequenceLinkedList()
        {
            // A copy is returned so callers cannot change the roadmap through it.
            return new LinkedList<SourceSequence>(m_sequenceRoadmap);
        }

        #endregion
    }
}
