using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Playback.Managers
{
    /// <summary>
    ///     Class representing the different sources of the same sequence
    /// </summary>
    /// <typeparam name="TLocation"></typeparam>
    internal class PlaybackSourceSwitchCollection<TLocation> where TLocation : class
    {
        private readonly object                                  m_lock = new object();
        private          LinkedList<PlaybackSourceSwitch<TLocation>>             m_archiverSwitches;
        private          LinkedListNode<PlaybackSourceSwitch<TLocation>>         m_currentSwitchNode;
        private          List<SwitchRange> m_switchRanges;

        public PlaybackSourceSwitchCollection(LinkedList<PlaybackSourceSwitch<TLocation>> archiverSwitchs)
        {
            m_archiverSwitches = archiverSwitchs;
        }

        public PlaybackSource<TLocation> NextPlaybackSource { get; private set; }

        public TimeSpan RestOfTimeSpanToDownload { get; private set; }

        public int Count
        {
            get
            {
                if (m_archiverSwitches == null)
                {
                    return 0;
                }

                return m_archiverSwitches.Count;
            }
        }

        public bool AdjustRangeToDownload(PrecisionDateTimeRange range, bool forward, TimeSpan originalTimeToDownload, out TimeSpan timeToDownload)
        {
            lock (m_lock)
            {
                RestOfTimeSpanToDownload = TimeSpan.Zero;

                NextPlaybackSource = null;
                timeToDownload     = originalTimeToDownload;

                if (m_archiverSwitches.Count == 0)
                {
                    timeToDownload = originalTimeToDownload;
                    return false;
                }

                if (forward)
                {
                    var node = m_archiverSwitches.First;
                    var limit = range.StartTime + originalTimeToDownload;
                    while (node != null)
                    {
                        // Check if the previous data came from the same archiver source
                        var isCutInTwoSeamlessData = node.Value.PreviousSequenceTime <= range.StartTime &&
                                                     node.Value.NextSequenceTime >= range.StartTime;
                        if (node.Value.PreviousSequenceTime <= range.StartTime || isCutInTwoSeamlessData)
                        {
                            node = node.Next;
                            continue;
                        }

                        return EvaluateDownloadForNode(true, originalTimeToDownload, range, node, limit, out timeToDownload);
                    }
                }
                else
                {
                    if (range.EndTime == DateTime.MinValue)
                    {
                        return false;
                    }

                    var node = m_archiverSwitches.Last;
                    var limit = range.EndTime - originalTimeToDownload;
                    while (node != null)
                    {
                        // Check if the next data came from the same archiver source
                        var isCutInTwoSeamlessData = node.Value.PreviousSequenceTime <= range.EndTime &&
                                                     node.Value.NextSequenceTime >= range.EndTime;
                        if (node.Value.NextSequenceTime >= range.EndTime || isCutInTwoSeamlessData)
                        {
                            node = node.Previous;
                            continue;
                        }

                        return EvaluateDownloadForNode(false, originalTimeToDownload, range, node, limit, out timeToDownload);
                    }
                }

                return false;
            }
        }

        public bool AdjustRangeToDownloadForNextNode(PrecisionDateTimeRange range, bool forward, TimeSpan originalTimeToDownload, out TimeSpan timeToDownload)
        {
            lock (m_lock)
            {
                RestOfTimeSpanToDownload = TimeSpan.Zero;
                NextPlaybackSource = null;
                timeToDownload = originalTimeToDownload;

                if (m_currentSwitchNode == null)
                {
                    return false;
                }

                DateTime limit;
                if (forward)
                {
                    m_currentSwitchNode = m_currentSwitchNode.Next;
                    limit = range.StartTime + originalTimeToDownload;
                }
                else
                {
                    m_currentSwitchNode = m_currentSwitchNode.Previous;
                    limit = range.EndTime - originalTimeToDownload;
                }

                if (m_currentSwitchNode != null)
                {
                    return EvaluateDownloadForNode(forward, originalTimeToDownload, range, m_currentSwitchNode, limit, out timeToDownload);
                }

                return false;
            }
        }

        public PlaybackSource<TLocation> FindSourceForTime(IDateTimeRange dataRange, bool forward)
        {
            lock (m_lock)
            {
                if (m_archiverSwitches.Count == 0)
                {
                    return null;
                }

                CreateRangesFromArchiverSwitches();

                var time = forward ? dataRange.StartTime : dataRange.EndTime;

                // If switch ranges contains the time, we know where to get the next chunk
                foreach (var range in m_switchRanges)
                {
                    if (range.ContainsTime(time))
                    {
                        return range.SourceForRange;
                    }
                }

                // If time is out of ranges, we must find the first range with start time after time, or with end time before time.
                Func<IDateTimeRange, PlaybackSource<TLocation>> convertRangeToArchiver = switchRange => ((SwitchRange)switchRange).SourceForRange;

                return forward 
                    ? m_switchRanges.Cast<IDateTimeRange>().FindValueWithNearestStartTimeAfter(time, convertRangeToArchiver)
                    : m_switchRanges.Cast<IDateTimeRange>().FindValueWithNearestEndTimeBefore(time, convertRangeToArchiver);
            }
        }

        public void UpdateArchiverSwitchList(LinkedList<PlaybackSourceSwitch<TLocation>> newList)
        {
            lock (m_lock)
            {
                if (m_currentSwitchNode != null)
                {
                    Func<PlaybackSourceSwitch<TLocation>, bool> matchCondition = archiverSwitch => archiverSwitch.Equals(m_currentSwitchNode.Value);

                    m_currentSwitchNode = newList.FindValue(matchCondition);
                }

                m_archiverSwitches = newList;
            }
        }

        private void CreateRangesFromArchiverSwitches()
        {
            // This method transform a list of ArchiverSwitch into a list of range
            // This is useful to quickly know what PlaybackSource will serve data when user will change playback position
            // For example: ArchiverSwitch is seamless at 2013/1/1 3:00:00, 3:05:00 and 3:10:00
            // We create a list with range:
            // - 1st range 1753/1/1 to 2012/12/31 23:59:59, SourceForRange is source playing before switch
            // - 2nd range 2013/1/1 3:00:00 to 2013/1/1 3:04:59, SourceForRange is source playing after switch
            // - 3rd range 2013/1/1 3:05:00 to 2013/1/1 3:09:59, SourceForRange is source playing after switch
            // - 4th range 2013/1/1 3:10:00 to 9999/12/31 23:59:59, SourceForRange is source playing after switch
            // When we present timeline, for every SwitchRange, we use only StartTime
            // With this method, we can now find easily: which Playbacksource will serve data for a certain time
            // For example, user select playback position 2013/1/3 4:00:00. With our switch range list, we know the PlaybackSource will be the owner of the 4th range
            // FindSourceForTime uses the time and return either the playbackSource in charge of serving playback data on startTime if forward = true;
            // If forward = false, the method extracts the playback source with the closest end time
            m_switchRanges = new List<SwitchRange>();

            if (m_archiverSwitches.Count == 0)
            {
                var firstRange = new SwitchRange();
                firstRange.StartTime = DateTime.MinValue;
                firstRange.EndTime = DateTime.MaxValue;
                m_switchRanges.Add(firstRange);
                return;
            }

            var node = m_archiverSwitches.First;

            if (m_archiverSwitches.Count == 1)
            {
                // Two ranges 
                var beforeRange = new SwitchRange();
                beforeRange.StartTime = DateTime.MinValue;
                beforeRange.EndTime = node.Value.PreviousSequenceTime;
                beforeRange.SourceForRange = node.Value.PlaybackSourceBeforeTime;

                var afterRange = new SwitchRange();
                afterRange.StartTime = node.Value.NextSequenceTime;
                afterRange.EndTime = DateTime.MaxValue;
                afterRange.SourceForRange = node.Value.PlaybackSourceAfterTime;

                m_switchRanges.Add(beforeRange);
                m_switchRanges.Add(afterRange);
                return;
            }

            // There are more than 1 switch             
            var currentRange = new SwitchRange();
            currentRange.StartTime = DateTime.MinValue;
            currentRange.SourceForRange = node.Value.PlaybackSourceBeforeTime;

            while (node != null)
            {
                currentRange.EndTime = node.Value.PreviousSequenceTime.AddMilliseconds(-1);
                m_switchRanges.Add(currentRange);

                currentRange = new SwitchRange();
                currentRange.StartTime = node.Value.NextSequenceTime;
                currentRange.SourceForRange = node.Value.PlaybackSourceAfterTime;

                node = node.Next;

                if (node != null && node == m_archiverSwitches.Last)
                {
                    currentRange.EndTime = node.Value.PreviousSequenceTime.AddMilliseconds(-1);
                    currentRange.SourceForRange = node.Value.PlaybackSourceBeforeTime;
                    m_switchRanges.Add(currentRange);

                    currentRange = new SwitchRange();
                    currentRange.StartTime = node.Value.NextSequenceTime;
                    currentRange.EndTime = DateTime.MaxValue;
                    currentRange.SourceForRange = node.Value.PlaybackSourceAfterTime;
                    m_switchRanges.Add(currentRange);
                    return;
                }
            }
        }

        private bool EvaluateDownloadForNode(bool forward, TimeSpan originalTimeToDownload, PrecisionDateTimeRange range,
            LinkedListNode<PlaybackSourceSwitch<TLocation>> searchNode, DateTime limit, out TimeSpan timeToDownload)
        {
            timeToDownload = originalTimeToDownload;

            if (forward)
            {
                if ((searchNode.Value.NextSequenceTime < limit && searchNode.Value.PreviousSequenceTime > range.StartTime) ||
                    (searchNode.Value.PreviousSequenceTime <= limit && searchNode.Value.NextSequenceTime > limit))
                {
                    // We need to cut data in two parts
                    var cutFromTime = searchNode.Value.PreviousSequenceTime;
                    range.EndTime = cutFromTime;
                    range.StopRtpTimestamp = null;
                    timeToDownload = cutFromTime - range.StartTime;
                    RestOfTimeSpanToDownload = originalTimeToDownload - timeToDownload;
                    NextPlaybackSource = searchNode.Value.PlaybackSourceAfterTime;
                    m_currentSwitchNode = searchNode;
                    return true;
                }
            }
            else
            {
                if ((searchNode.Value.PreviousSequenceTime > limit && searchNode.Value.NextSequenceTime < range.EndTime) ||
                    (searchNode.Value.NextSequenceTime >= limit && searchNode.Value.PreviousSequenceTime < limit))
                {
                    // We need to cut data in two parts
                    var cutFromTime = searchNode.Value.NextSequenceTime;
                    range.StartTime = cutFromTime;
                    range.StartRtpTimestamp = null;
                    timeToDownload = range.EndTime - range.StartTime;
                    RestOfTimeSpanToDownload = originalTimeToDownload - timeToDownload;
                    NextPlaybackSource = searchNode.Value.PlaybackSourceBeforeTime;
                    m_currentSwitchNode = searchNode;
                    return true;
                }
            }

            return false;
        }

        // SwitchRange class extends dateTimeRange. 
        // We need to know the playback source for the range also
        private class SwitchRange : DateTimeRange
        {
            public PlaybackSource<TLocation> SourceForRange { get; set; }
        }
    }
}
